using System;

namespace BelneLia.BatchPlus.Types
{
    // The element types of collections that DataOperation, DataStep and DataUnitProcedure hold
    // for the editor program; nothing in this library reads them.

    [Serializable]
    public class EmissionObject
    {
    }

    [Serializable]
    public class DataComment
    {
    }

    [Serializable]
    public class DataStepActivityCoefficient
    {
    }

    [Serializable]
    public class DataProcess
    {
    }

    [Serializable]
    public class DataUPConditionalLogic
    {
    }

    [Serializable]
    public class DataUPStandardStatements
    {
    }
}
