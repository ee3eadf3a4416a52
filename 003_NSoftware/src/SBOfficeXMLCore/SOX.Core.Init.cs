namespace SBOfficeXMLCore
{
    public partial class __Global
    {
        /// <summary>
        /// The flag is set before registering, so a call made while registration runs returns at
        /// once. A registration that throws is not retried by later calls.
        /// </summary>
        public static void Initialize()
        {
            if (!Initialized)
            {
                Initialized = true;
                InternalInitialize();
            }
        }

        /// <summary>
        /// Registers one relationship transform instance; Initialize makes sure this runs once.
        /// </summary>
        internal static void InternalInitialize()
        {
            SBXMLTransform.__Global.RegisterTransform(new TElOfficeOpenXMLRelationshipTransform());
        }
    }
}
