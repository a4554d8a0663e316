/*
 * Collects the string keys used to look up the installer's localized texts, so callers use a named
 * constant instead of typing the key by hand. Every member is a public const string whose value is
 * the lookup key, and the class holds no state or methods and needs no call order. C# copies const
 * values into each referencing assembly at compile time, so another assembly sees a changed key
 * only after it is rebuilt. A key must match its localization entry character for character,
 * including prefix and case.
 */
using System;

namespace WelvoTra_Common.Localization
{
    /// <summary>
    /// Being static, the class cannot be instantiated; members are reached as
    /// WxlLocalizationDefs.NAME.
    /// </summary>
    public static class WxlLocalizationDefs
    {
        #region Wix Error IDs

        /// <summary>
        /// Error keys are "Error_" followed by the number in the constant's name, e.g. ERROR_1603
        /// holds Error_1603, so a new entry that follows this pattern keeps name and key aligned.
        /// </summary>
        public const string ERROR_107 = "Error_107";

        public const string ERROR_350 = "Error_350";

        /// <summary>
        /// These five numbers run consecutively from 1602 to 1606, and each has its own key.
        /// </summary>
        public const string ERROR_1602 = "Error_1602";
        public const string ERROR_1603 = "Error_1603";
        public const string ERROR_1604 = "Error_1604";
        public const string ERROR_1605 = "Error_1605";
        public const string ERROR_1606 = "Error_1606";

        public const string ERROR_1618 = "Error_1618";
        #endregion

        /// <summary>
        /// From here on the value, not the constant's name, is what a lookup matches, and the two
        /// can differ: NEED_WIN10_PLUS holds IDS_NeedWin10PlusOS.
        /// </summary>
        public const string NEWER_PRODUCT_INSTALLED = "IDS_INTEL_NEWER_PRODUCT_INSTALLED";
        public const string NOT_SUPPORTED_UPGRADE = "IDS_INTEL_NOT_SUPPORTED_UPGRADE";

        public const string INSUFFICIENTBATTERYLVL_ERROR = "IDS_INTEL_INSUFFICIENTBATTERYLVL_ERROR";
        public const string NEED_WIN10_PLUS = "IDS_NeedWin10PlusOS";
        public const string NOT_SUPPORTED_PLATFORM_OR_ADAPTER = "IDS_INTEL_NOT_SUPPORTED_PLATFORM_OR_ADAPTER";

        /// <summary>
        /// Keys for reporting problems with a setup XML file share the IDS_SETUP_XML_ stem; each
        /// names one condition, such as a parse failure, missing information or an invalid
        /// installation mode.
        /// </summary>
        public const string SETUP_XML_PARSE_FAIL = "IDS_SETUP_XML_PARSE_FAIL";
        public const string SETUP_XML_MINIMUM_BATTERY_LEVEL = "IDS_SETUP_XML_MINIMUM_BATTERY_LEVEL";
        public const string SETUP_XML_MINIMUM_OS = "IDS_SETUP_XML_MINIMUM_OS";
        public const string SETUP_XML_INSTALLATION_MODE = "IDS_SETUP_XML_INSTALLATION_MODE";
        public const string SETUP_XML_MISSING_INFO = "IDS_SETUP_XML_MISSING_INFO";
        public const string SETUP_XML_MISSING_SETUP_FLAGS =  "IDS_SETUP_XML_MISSING_SETUP_FLAGS";
        /// <summary>
        /// This value and the next begin with SETUP_XML_ and lack the IDS_ prefix their neighbours
        /// carry, so a lookup must use these exact strings.
        /// </summary>
        public const string SETUP_XML_ILLEGAL_MIN_BATTERY_LEVEL =  "SETUP_XML_ILLEGAL_MIN_BATTERY_LEVEL";
        public const string SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS_VERSION =  "SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS_VERSION";
        public const string SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS =  "IDS_SETUP_XML_ILLEGAL_MIN_SUPPORTED_OS";
        public const string SETUP_XML_INVALID_INSTALLATION_MODE =  "IDS_SETUP_XML_INVALID_INSTALLATION_MODE";

        
        public const string BUNDLE_TITLE = "IDS_Bundle_Title";
        public const string CONFIRM_REBOOT = "IDS_ConfirmReboot";

        #region Bootstrapper localization strings
        /// <summary>
        /// In this region every key starts with IDS_BootStrapper_, and the mixed casing is part of
        /// the key.
        /// </summary>
        public const string BOOTSTRAPPER_TITLE = "IDS_BootStrapper_Title";
        public const string BOOTSTRAPPER_WELCOME_TITLE = "IDS_BootStrapper_WelcomeTitle";
        public const string BOOTSTRAPPER_WELCOME_MESSAGE = "IDS_BootStrapper_WelcomeMessage";
        public const string BOOTSTRAPPER_WELCOME_MESSAGE_COMPONENTS = "IDS_BootStrapper_WelcomeMessageComponents";
        public const string BOOTSTRAPPER_WELCOME_MESSAGE_COMPONENT_SELECTION = "IDS_BootStrapper_WelcomeMessageComponentSelection";
        public const string BOOTSTRAPPER_EULA_DOC_LINK = "IDS_BootStrapper_EulaDocLink";
        public const string BOOTSTRAPPER_FINALIZE_INSTALL_SUCCESS_TITLE = "IDS_BootStrapper_FinalizeInstallSuccessInstallTitle";
        public const string BOOTSTRAPPER_FINALIZE_INSTALL_SUCCESS = "IDS_BootStrapper_FinalizeInstallSuccess";
        public const string BOOTSTRAPPER_FINALIZE_UNINSTALL_SUCCESS_TITLE = "IDS_BootStrapper_FinalizeInstallSuccessUninstallTitle";
        public const string BOOTSTRAPPER_FINALIZE_UNINSTALL_SUCCESS = "IDS_BootStrapper_FinalizeUninstallSuccess";
        public const string BOOTSTRAPPER_FINALIZE_REPAIR_SUCCESS = "IDS_BootStrapper_FinalizeRepairSuccess";
        public const string BOOTSTRAPPER_FINALIZE_CANCELLED = "IDS_BootStrapper_FinalizeCancelled";
        public const string BOOTSTRAPPER_FINALIZE_INSTALL_FAILED_TITLE = "IDS_BootStrapper_FinalizeInstallFailedInstallTitle";
        public const string BOOTSTRAPPER_FINALIZE_UNINSTALL_FAILED_TITLE = "IDS_BootStrapper_FinalizeInstallFailedUninstallTitle";
        public const string BOOTSTRAPPER_FINALIZE_BLOCKED = "IDS_BootStrapper_FinalizeBlocked";
        public const string BOOTSTRAPPER_FINALIZE_HELP = "IDS_BootStrapper_FinalizeHelp";
        public const string BOOTSTRAPPER_FINALIZE_FAILED = "IDS_BootStrapper_FinalizeFailed";
        public const string BOOTSTRAPPER_CANCEL = "IDS_BootStrapper_Cancel";
        public const string BOOTSTRAPPER_OK = "IDS_BootStrapper_OK";
        public const string BOOTSTRAPPER_NO = "IDS_BootStrapper_No";
        public const string BOOTSTRAPPER_YES = "IDS_BootStrapper_Yes";
        public const string BOOTSTRAPPER_BACK = "IDS_BootStrapper_Back";
        public const string BOOTSTRAPPER_NEXT = "IDS_BootStrapper_Next";
        public const string BOOTSTRAPPER_EULA_LINK = "IDS_BootStrapper_EulaLink";
        public const string BOOTSTRAPPER_INSTALL = "IDS_BootStrapper_Install";
        #endregion
        /// <summary>
        /// The progress keys form two families, plain IDS_Progress_ and IDS_ProgressVerb_, as the
        /// summary below notes; a value must use the family it belongs to.
        /// </summary>
        public const string PROGRESS_TITLE = "IDS_Progress_Title";

        /// <summary>
        /// Both this and PROGRESS_INITIALIZING use the "ProgressVerb" Ids, while the cancel
        /// confirmation and the titles use plain "Progress" Ids.
        /// </summary>
        public const string PROGRESS_CANCELLING = "IDS_ProgressVerb_Cancelling";
        public const string PROGRESS_CANCEL_CONFIRM = "IDS_Progress_CancelConfirm";
        public const string PROGRESS_TITLE_INSTALL = "IDS_Progress_Title_Install";
        public const string PROGRESS_TITLE_REPAIR = "IDS_Progress_Title_Repair";
        public const string PROGRESS_TITLE_UNINSTALL = "IDS_Progress_Title_Uninstall";
        public const string PROGRESS_INITIALIZING = "IDS_ProgressVerb_Initializing";
        /// <summary>
        /// The ProgressVerb keys give one entry per operation: uninstall, upgrade, install, modify
        /// and repair.
        /// </summary>
        public const string PROGRESS_UNINSTALL = "IDS_ProgressVerb_Uninstall";
        public const string PROGRESS_UPGRADE = "IDS_ProgressVerb_Upgrade";
        public const string PROGRESS_INSTALL = "IDS_ProgressVerb_Install";
        public const string PROGRESS_MODIFY = "IDS_ProgressVerb_Modify";
        public const string PROGRESS_REPAIR = "IDS_ProgressVerb_Repair";
        public const string BOOTSTRAPPER_FINISH = "IDS_BootStrapper_Finish";
        public const string BOOTSTRAPPER_FINALIZE_ERROR_CONTEXT = "IDS_BootStrapper_FinalizeErrorContext";
        public const string MORE_INFORMATION = "IDS_More_Information";
        public const string LOG_FOLDER = "IDS_LogFolder";
        #region Modify & Finalize strings
        /// <summary>
        /// Modify keys cover the screen's title, its customize description and its repair and
        /// uninstall choices.
        /// </summary>
        public const string MODIFY_TITLE = "IDS_Modify_Title";
        public const string MODIFY_CUSTOMIZE_DESC = "IDS_Modify_CustomizeDesc";
        public const string MODIFY_REPAIR = "IDS_Modify_Repair";
        public const string MODIFY_UNINSTALL = "IDS_Modify_Uninstall";
        public const string OPTIONAL_COMPONENTS_MESSAGE = "IDS_OptionalComponents_ComponentSelectionMessage";
        /// <summary>
        /// Summary keys give one entry for each of the five operations plus SUMMARY_NONE, all under
        /// IDS_Summary_.
        /// </summary>
        public const string SUMMARY_MESSAGE = "IDS_Summary_Message";
        public const string SUMMARY_INSTALL = "IDS_Summary_Install";
        public const string SUMMARY_UNINSTALL = "IDS_Summary_Uninstall";
        public const string SUMMARY_REPAIR = "IDS_Summary_Repair";
        public const string SUMMARY_MODIFY = "IDS_Summary_Modify";
        public const string SUMMARY_UPGRADE = "IDS_Summary_Upgrade";
        public const string SUMMARY_NONE = "IDS_Summary_None";
        /// <summary>
        /// Final summary keys follow a fixed scheme per operation: a success key in past tense, the
        /// same key with _Reboot_Required appended, and a failure key with the base verb plus
        /// _Failed; for modify these are IDS_FinalSummary_Modified,
        /// IDS_FinalSummary_Modified_Reboot_Required and IDS_FinalSummary_Modify_Failed.
        /// </summary>
        public const string FINAL_SUMMARY_FOLLOWING_COMPONENTS = "IDS_FinalSummary_FollowingComponents";
        public const string FINAL_SUMMARY_INSTALLED = "IDS_FinalSummary_Installed";
        public const string FINAL_SUMMARY_INSTALLED_REBOOT_REQUIRED = "IDS_FinalSummary_Installed_Reboot_Required";
        public const string FINAL_SUMMARY_UNINSTALLED = "IDS_FinalSummary_Uninstalled";
        public const string FINAL_SUMMARY_UNINSTALLED_REBOOT_REQUIRED = "IDS_FinalSummary_Uninstalled_Reboot_Required";
        public const string FINAL_SUMMARY_REPAIRED = "IDS_FinalSummary_Repaired";
        public const string FINAL_SUMMARY_REPAIRED_REBOOT_REQUIRED = "IDS_FinalSummary_Repaired_Reboot_Required";
        public const string FINAL_SUMMARY_MODIFIED = "IDS_FinalSummary_Modified";
        public const string FINAL_SUMMARY_MODIFIED_REBOOT_REQUIRED = "IDS_FinalSummary_Modified_Reboot_Required";
        public const string FINAL_SUMMARY_UPGRADED = "IDS_FinalSummary_Upgraded";
        public const string FINAL_SUMMARY_UPGRADED_REBOOT_REQUIRED = "IDS_FinalSummary_Upgraded_Reboot_Required";
        public const string FINAL_SUMMARY_INSTALL_FAILED = "IDS_FinalSummary_Install_Failed";
        public const string FINAL_SUMMARY_UNINSTALL_FAILED = "IDS_FinalSummary_Uninstall_Failed";
        public const string FINAL_SUMMARY_REPAIR_FAILED = "IDS_FinalSummary_Repair_Failed";
        public const string FINAL_SUMMARY_MODIFY_FAILED = "IDS_FinalSummary_Modify_Failed";
        public const string FINAL_SUMMARY_UPGRADE_FAILED = "IDS_FinalSummary_Upgrade_Failed";
        #endregion
        #region Help strings
        /// <summary>
        /// Help keys are named after the command-line topics silent, log and repair, each under
        /// IDS_HelpText_.
        /// </summary>
        public const string HELPTEXT_SILENT = "IDS_HelpText_Silent";
        public const string HELPTEXT_LOG = "IDS_HelpText_Log";
        public const string HELPTEXT_REPAIR = "IDS_HelpText_Repair";
        #endregion
        #region Parameterized Dialogues String
        /// <summary>
        /// These two values are bare names with no IDS_ or Error_ prefix, unlike the keys above,
        /// and are matched exactly as written.
        /// </summary>
        public const string PARAM_MISSING_INFORMATION = "MissingInformation";
        public const string PARAM_ARGUMENTS = "Arguments";
        #endregion
    }
}
