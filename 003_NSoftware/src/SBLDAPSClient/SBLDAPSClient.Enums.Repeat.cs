namespace SBLDAPSClient
{
    /// <summary>
    /// Comparison kinds used when building search conditions.
    /// </summary>
    public enum TSBLDAPSEquality : int
    {
        leEqual = 0,
        leNotEqual = 1,
        leAny = 2,
        leContains = 3,
        leDoesNotContain = 4,
        leLessOrEqual = 5,
        leGreaterOrEqual = 6,
        leApproximately = 7,
    }
    public enum TSBLDAPSLogicalOperator : int
    {
        loAnd = 0,
        loOr = 1,
    }
}
