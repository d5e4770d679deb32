int getClusterId(char **t, int n) { return 4; } int getClusterIdV2(char **t, int n) { return 4; }
