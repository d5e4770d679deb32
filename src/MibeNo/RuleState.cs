/*
 * Explicit rule-state values, starting at -1, with no member for 2.
 */
namespace MibeNo {
    public enum RuleState : int {
					RULESTATE_UNKNOWN = -1,
					RULESTATE_DOESNOTEXISTS = 0,
					RULESTATE_EXISTS = 1,
					RULESTATE_HIDDEN = 3,
				}
}
