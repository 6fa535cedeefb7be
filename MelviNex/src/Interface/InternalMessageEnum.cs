/*
 * Status codes reported alongside license results: small numbers for outcomes and steps, the 5000s
 * for general errors and the 5100s for license-specific errors.
 */
namespace MelviNex.Interface
{
    public enum InternalMessageEnum
    {
        OperationSuccessful = 1,

        GeneralErrorOccured = 5000,
        ProblemWithApiCommunicationToken = 5001,
        ValueCannotBeNullOrWhitespace = 5002,
        ValueCannotBeEmptyCollection = 5003,

        LicenseFilePathCreationFailed = 5100,
        InvalidLicenseString = 5101,
        LicenseSerialNumberDifferentThanCurrentDeviceNumber = 5102,
        LicenseIsNotCompatibleWithCurrentProject = 5103,
        LicenseIsNoLongerActive = 5104,
        LicenseAlreadyPresentInStore = 5105,
        DevIdReturnsEmptyString = 5106,

        /// <summary>
        /// UnKnown is 0, the default value of the enum, so a status field that was never set reads
        /// as UnKnown.
        /// </summary>
        UnKnown = 0,
        /// <summary>
        /// Each alias shares the number of the member it names, so LicenseAddedSuccessfully ==
        /// OperationSuccessful is true, and ToString on such a value may return either name.
        /// </summary>
        LicenseAddedSuccessfully = OperationSuccessful,
        InitException = GeneralErrorOccured,
        MessageLicenseIncorrectFormat = InvalidLicenseString,
        MessageMachineNotMatchingLicense = LicenseSerialNumberDifferentThanCurrentDeviceNumber,
        MessageLicensesWasOutdated = LicenseIsNoLongerActive,
        MessageLicenseInternetIsRequired = ProblemWithApiCommunicationToken,
        InitLucky = 2,
        InitUnlucky = 3,
        LicenseVaultModifyDateLucky = 4,
        LicenseVaultModifyDateUnlucky = 5,
        MessageLicensesDatabaseEmpty = 6,
        ClearLastFetchData = 7,
    }
}
