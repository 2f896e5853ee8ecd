namespace QuickBooks.AppShell.Plugins.MultiEntityPlugin
{
    // Values of FeaturesBridge.DLL (the intercompany tables in the company file), as the plug-in hands them over.

    // relation type
    internal enum RELATIONTYPE
    {
        ACCOUNTS_PAYABLE_RECEIVABLE = 1
    }

    // relation state, as UpdateRelationState takes it; MultiEntity.Managed.DataModel.RelationState and FDPRelationshipStates
    // name its other values
    internal enum RELATIONSTATE
    {
        PENDING = 0,
        FDPFAILURE = 4
    }

    internal enum FDPRelationshipStates
    {
        FEATURE_ENABLED = 1,
        RELATION_RECEIVED = 3
    }

    // relation state a new relation is created in
    internal enum REQUESTSTATUS
    {
        PENDING_MY_RESPONSE = 0,
        APPROVED_BY_ME = 1,
        REQUEST_ACCEPTED_BY_ME = 2
    }

    // transaction state
    internal enum TXNSTATE
    {
        REQUEST_ACCEPTED = 2
    }

    // QuickBooks' transaction mode of a payment
    internal enum TRANSMODE
    {
        REGH = 1,
        MAB = 2
    }

    // state of a sent transaction after the partner's response
    internal enum FDPResponseState
    {
        RESPONSE_RECEIVED = 1,
        FAILED = 2
    }

    internal enum SybaseRelationsUserPersona
    {
        NotMapped = 0
    }

    internal enum SybaseTransactionsUserPersona
    {
        NotMapped = 0
    }
}
