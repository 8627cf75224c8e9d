/*
 * Finds physician profiles in the profiles folder named by the current settings, and splits a
 * one-line address into three parts.
 */
namespace Renrerio.AppLib.SLReporter.Services
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Renrerio.AppLib.SLReporter.Interfaces;
    using Renrerio.ClassLibrary.SLDataStore;

    public class PhysicianService : IPhysicianService
    {
        private readonly IApplicationService applicationService;

        public PhysicianService(IApplicationService applicationService)
        {
            this.applicationService = applicationService;
        }

        public PhyProfile GetPhysician(string physicianName, string practiceName)
        {
            // Profiles are reloaded from the settings path on each call; name and practice are
            // compared case-insensitively through ToLower, and the first match or null is
            // returned.
            return new PhyProfiles(this.applicationService.GetCurrentSettings().PathPhysicianProfiles).Where(p => p.Name.ToLower() == physicianName.ToLower() && p.PracticeName.ToLower() == practiceName.ToLower()).FirstOrDefault();
        }

        public (string, string, string) ExtractAddressInfo(string addr3)
        {
            if (string.IsNullOrWhiteSpace(addr3))
            {
                return (string.Empty, string.Empty, string.Empty);
            }

            // The greedy groups split at the last ", " and then the last space, with commas
            // dropped: "X, Y, Z W V" gives "X Y", "Z W", "V".
            var regex = new Regex("(.+), (.+) (.+)");

            var match = regex.Match(addr3);

            if (match.Success)
            {
                var g = match.Groups;
                var addr1 = g[1].Value.Replace(",", string.Empty);
                var addr2 = g[2].Value.Replace(",", string.Empty);
                var addr3_ = g[3].Value;

                return (addr1, addr2, addr3_);
            }

            return (string.Empty, string.Empty, string.Empty);
        }
    }
}
