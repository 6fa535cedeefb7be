/*
 * Turns license module data from the MelviNex vault into the application's per-module demo flags
 * and into localized user messages. SetParametersInApplicationConfig matches each module code
 * against the names of JmiModuleDictionary and stores the result of
 * LicenseMonitorExpiredCheckAndSet in the matching Configuration.Parametry flag. TryAddLicense and
 * LicenseMonitorClearAndRefreshLicense both call into BasicLicenseVault and report the resulting
 * InternalMessageEnum through MessageConverter. Only TryAddLicense refreshes the flags after it
 * changes the vault.
 */
using BranoNo.Utilities;
using MelviNex.Interface;
using MelviNex.Models;
using MelviNex.Services;
using System;
using System.Collections.Generic;
using System.Text;

namespace BranoNo
{
    public class LicenseIntegratorForJRetail
    {
        /// <summary>
        /// Member names are compared as text with LicenseModuleData.ModuleCode through ToString(),
        /// so renaming a member changes which module code it matches.
        /// </summary>
        public enum JmiModuleDictionary
        {
            zdj = 0,
            druk = 1,
            wer = 2,
            dok = 3,
            drukwyp = 4
        }
        /// <summary>
        /// Codes that match no member are skipped, and their flags keep their earlier values. If
        /// the same code appears twice, the later entry sets the flag last and wins.
        /// </summary>
        public static void SetParametersInApplicationConfig(List<LicenseModuleData> licenseModules)
        {
            foreach (LicenseModuleData singleModule in licenseModules)
            {
                if (singleModule.ModuleCode == JmiModuleDictionary.zdj.ToString())
                    Configuration.Parametry.Par0_demo1_zdjecia = LicenseMonitorExpiredCheckAndSet(singleModule);
                else
                if (singleModule.ModuleCode == JmiModuleDictionary.druk.ToString())
                    Configuration.Parametry.Par0_demo1_drukowanie = LicenseMonitorExpiredCheckAndSet(singleModule);
                else
                if (singleModule.ModuleCode == JmiModuleDictionary.wer.ToString())
                    Configuration.Parametry.Par0_demo1_weryfikacja = LicenseMonitorExpiredCheckAndSet(singleModule);
                else
                if (singleModule.ModuleCode == JmiModuleDictionary.dok.ToString())
                    Configuration.Parametry.Par0_demo1_dokumenty = LicenseMonitorExpiredCheckAndSet(singleModule);
                else
                if (singleModule.ModuleCode == JmiModuleDictionary.drukwyp.ToString())
                    Configuration.Parametry.Par0_demo1_drukowanie_wyprzedazy = LicenseMonitorExpiredCheckAndSet(singleModule);
            }

        }

        /// <summary>
        /// Because the method is async void, callers cannot await it, and it returns before the
        /// remote reads finish. The toast is shown on completion instead.
        /// </summary>
        public static async void LicenseMonitorClearAndRefreshLicense(Android.Content.Context context)
        {
            InternalMessageEnum result = InternalMessageEnum.InitException;

            // Without internet access the vault is left untouched, and only the "internet
            // required" message is shown.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
            {
                // The vault is cleared before the general read (null module), so licenses that are
                // no longer issued do not survive the refresh.
                BasicLicenseVault.ClearVault();
                result = await BasicLicenseVault.ReadRemoteLicensesToVault(null);

                // Each distribution channel then fetches its own set of modules. When neither
                // channel matches, only the general read runs.
                if (BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByPridatro)
                {
                    // Each call overwrites result, so the toast reports only the last read, not
                    // any earlier failure.
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.drukwyp.ToString());
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.druk.ToString());
                }
                if (BranoNo.Configuration.ParametryGlobal.DistributionBy == BranoNo.Configuration.Parametry.Par512_DistributionBy_Enum.ByDranovio)
                {
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.wer.ToString());
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.druk.ToString());
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.zdj.ToString());
                    result = await BasicLicenseVault.ReadRemoteLicensesToVault(JmiModuleDictionary.drukwyp.ToString());
                }


                // The refreshed vault is not pushed into the demo flags here, unlike in
                // TryAddLicense.
                Android.Widget.Toast.MakeText(context, MessageConverter(result, context), Android.Widget.ToastLength.Long).Show();
            }
            else
                Android.Widget.Toast.MakeText(context, context.GetString(Resource.String.BranoNoLicenseInternetRequired), Android.Widget.ToastLength.Long).Show();

            return;
        }

        /// <summary>
        /// Returns true only for Limited or Test licenses whose ValidUntil is set and not after
        /// today. Every other license type, or a missing date, counts as not expired.
        /// </summary>
        private static bool LicenseMonitorExpiredCheckAndSet(LicenseModuleData licenseModuleData)
        {
            bool licenseExpired = false;

            if (licenseModuleData.EnumeratedLicenseType == LicenseType.Limited || licenseModuleData.EnumeratedLicenseType == LicenseType.Test)
            {
                if (licenseModuleData.ValidUntil != null)
                {
                    // This runs for every dated Limited or Test module, so when several are
                    // checked, the last one's date stays in LicenseMonitorExpiredLicense.
                    Configuration.Parametry.LicenseMonitorExpiredLicense = licenseModuleData.ValidUntil;
                    // Using <= means a license valid until today is already expired today. For
                    // example, ValidUntil equal to DateTime.Today gives true, and tomorrow's date
                    // gives false.
                    if (licenseModuleData.ValidUntil <= DateTime.Today)
                    {
                        licenseExpired = true;
                    }
                }

            }
            return licenseExpired;
        }

        /// <summary>
        /// The returned Item is true only when the vault reports LicenseAddedSuccessfully.
        /// Otherwise Item keeps its default, and Message explains why.
        /// </summary>
        public static IResult<bool> TryAddLicense(string licenseString, Android.Content.Context _context)
        {
            Result<bool> result = new Result<bool>();

            // Blank or whitespace-only input returns before the vault is touched.
            if (string.IsNullOrWhiteSpace(licenseString))
            {
                result.Message = _context.GetString(Resource.String.BranoNoTasksMessageEmptyLicense);
                return result;
            }
            else
            {
                InternalMessageEnum internalResult = InternalMessageEnum.InitException;

                // If the vault did not start, internalResult stays InitException, and the user
                // sees the generic error message.
                if (MelviNex.Services.BasicLicenseVault.InitiatedSuccessfully == true)
                {
                    internalResult =
                        MelviNex.Services.BasicLicenseVault.TryAddLicenseStringToVault(licenseString);
                }
                result.Message = MessageConverter(internalResult, _context);
                if (internalResult == InternalMessageEnum.LicenseAddedSuccessfully)
                {
                    // Only after a successful add are the flags recomputed from the currently
                    // active modules.
                    SetParametersInApplicationConfig(BasicLicenseVault.ListActiveModules());
                    result.Item = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Maps each vault outcome to a localized string. ClearLastFetchData gives an empty string,
        /// and InitException or any unlisted value falls back to the generic error text.
        /// </summary>
        public static string MessageConverter(InternalMessageEnum result, Android.Content.Context context)
        {
            String message = string.Empty;

            switch (result)
            {
                case InternalMessageEnum.LicenseAddedSuccessfully:
                    message = context.GetString(Resource.String.BranoNoTasksMessagelicensecorrectlyvalidated);
                    break;
                case InternalMessageEnum.LicenseVaultModifyDateLucky:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageLicensevaultmodifydateluck);
                    break;
                case InternalMessageEnum.LicenseVaultModifyDateUnlucky:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageLicensevaultmodifydatereset);
                    break;
                case InternalMessageEnum.MessageLicenseIncorrectFormat:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageFileincorect);
                    break;
                case InternalMessageEnum.MessageLicenseInternetIsRequired:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageWrongIpMessage);
                    break;
                case InternalMessageEnum.MessageMachineNotMatchingLicense:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageWrongMachinenumber);
                    break;
                case InternalMessageEnum.MessageLicensesWasOutdated:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageLicenseExpired);
                    break;
                case InternalMessageEnum.MessageLicensesDatabaseEmpty:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageNoValidLicenseMessage);
                    break;
                case InternalMessageEnum.InitUnlucky:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageInternetRequired);
                    break;
                case InternalMessageEnum.InitLucky:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageLicenserequestsync);
                    break;
                case InternalMessageEnum.ClearLastFetchData:
                    break;
                case InternalMessageEnum.InitException:
                default:
                    message = context.GetString(Resource.String.JsgClientLicenseMessageError);
                    break;
            }
            return message;
        }
    }
}
