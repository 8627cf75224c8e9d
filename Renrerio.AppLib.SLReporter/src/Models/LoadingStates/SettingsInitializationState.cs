/*
 * Prepares settings once the folder checks have passed, then picks the next startup step. On a
 * pool thread it calls LoadDefaultPhyProfileData and copies the practice and
 * temperature-compensation values into the static MemoryMap. It then settles the normal-limits
 * option from app.config. Standardized limits that are not yet confirmed lead to
 * SetCustomNormalLimitsState; every other case goes straight to InitResourcesState. An exception
 * in any of these steps goes to HandleFileException, and no next state is set here.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using System.Windows;
using Renrerio.ClassLibrary.SLDataStore;
using Renrerio.ClassLibrary.SLPacketLib;
using Renrerio.ClassLibrary.SysCoreLib;

namespace Renrerio.AppLib.SLReporter.Models.LoadingStates
{
    public class SettingsInitializationState : LoadingState
    {
        /// <summary>
        /// The app.config appSettings key, and the two plain answers it accepts besides the
        /// lowercased names of the NormalLimitsOption values.
        /// </summary>
        private const string CONFIG_AUTHORIZERECOMMENDEDNORMALLIMITS_PROPERTY = "AuthorizeRecommendedNormalLimits";
        private const string YES_CONFIG_VALUE = "yes";
        private const string NO_CONFIG_VALUE = "no";

        public SettingsInitializationState(SplashScreen splashScreen, string description) : base(splashScreen, description)
        {
        }

        public override Task StartLoadingActionAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    SplashScreen.Settings.LoadDefaultPhyProfileData();

                    // MemoryMap is set through its type name, so these values are static and
                    // shared by the whole process.
                    MemoryMap.Practice = SplashScreen.Settings.Practice;
                    MemoryMap.IsTemperatureCompensationEnable = SplashScreen.Settings.IsTemperatureCompensationEnabled;

                    // This must run before the check below, because it can change UseRecommended,
                    // for example from Null to UseMonographs.
                    InitializeNormalLimits();
                    
                    // Only standardized limits need confirming: UseStandardized with IsConfirmed
                    // false opens the dialog, while UseMonographs or an already confirmed
                    // UseStandardized goes on directly.
                    if (SplashScreen.Settings.NormalLimits.UseRecommended == NormalLimitsOption.UseStandardized 
                        && !SplashScreen.Settings.NormalLimits.IsConfirmed)
                    {
                        SplashScreen.SetState(new SetCustomNormalLimitsState(SplashScreen, Description));
                    }
                    else
                    {
                        SplashScreen.SetState(new InitResourcesState(SplashScreen, Description));
                    }
                }
                catch (Exception ex)
                {
                    HandleFileException(ex);
                }
            });
        }

        public override Task RetryButtonOnClick()
        {
            throw new NotImplementedException();
        }

        public override Task ExitButtonOnClick()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Configuration Normal Limit Authorization.
        /// If the normal limits not authorized yet, checks if the app.config authorize the normal limits and save the choice into 
        /// the config file.
        /// </summary>
        internal void InitializeNormalLimits()
        {
            // Runs only while QueryAuthorization is false; once it is true, both the app.config
            // mapping and the Null default below are skipped.
            if (SplashScreen.Settings.NormalLimits.QueryAuthorization == false)
            {
                if (ConfigurationManager.AppSettings[CONFIG_AUTHORIZERECOMMENDEDNORMALLIMITS_PROPERTY] != null)
                {
                    // Matching is done on lowercase text, so "Yes" and "UseMonographs" both select
                    // recommended limits.
                    string value = ConfigurationManager.AppSettings[CONFIG_AUTHORIZERECOMMENDEDNORMALLIMITS_PROPERTY].ToLower();
                    // For example, "UseMonographsAgeOnly" lowers to "usemonographsageonly" and
                    // matches the third branch, while unknown text such as "maybe" falls through
                    // to UseCustom.
                    if (value == YES_CONFIG_VALUE || value == NormalLimitsOption.UseMonographs.ToString().ToLower())
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseMonographs;
                    }
                    else if (value == NO_CONFIG_VALUE)
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseCustom;
                    }
                    else if (value == NormalLimitsOption.UseMonographsAgeOnly.ToString().ToLower())
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseMonographsAgeOnly;
                    }
                    else if (value == NormalLimitsOption.UseStandardized.ToString().ToLower())
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseStandardized;
                    }
                    else if (value == NormalLimitsOption.UseNone.ToString().ToLower())
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseNone;
                    }
                    else
                    {
                        SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseCustom;
                    }

                    // The general settings are saved first; QueryAuthorization is set before
                    // NormalLimits.Save, so that save includes it and the key is not applied
                    // again.
                    SplashScreen.Settings.Save();

                    SplashScreen.Settings.NormalLimits.QueryAuthorization = true;
                    SplashScreen.Settings.NormalLimits.Save();
                }

                // we can't configure recommended for first start, so just recommend normal limits by default.
                if (SplashScreen.Settings.NormalLimits.UseRecommended == NormalLimitsOption.Null)
                {
                    // UseRecommended can only still be Null here when app.config has no key,
                    // because every branch above assigns a non-Null option.
                    SplashScreen.Settings.NormalLimits.UseRecommended = NormalLimitsOption.UseMonographs;
                    SplashScreen.Settings.NormalLimits.Save();
                }
            }
        }
    }
}
