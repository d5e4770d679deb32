/* Stands in for advapi32.dll (Windows): DuplicateToken, for the tokens of wtsapi32.c (a user's uid, as Mono's
   WindowsIdentity takes them): the duplicate of a token is a token of the same user, whatever the level. */
int DuplicateToken(void *token, int level, void **duplicate)
{
    (void)level;
    *duplicate = token;
    return 1;
}
