using System;
using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    [ComVisible(false)]
    public abstract class MathPlus
    {
        /// <summary>
        /// Computes fractional age by day
        /// </summary>
        /// <param name="birthday"></param>
        /// <param name="asOf"></param>
        /// <returns>age in years</returns>
        public static float CalcAge(DateTime birthday, DateTime asOf)
        {
            float age = float.NaN;
            // Returns NaN when asOf is on or before birthday.
            if (asOf > birthday)
            {
                int ageYears = asOf.Year - birthday.Year; //example: birthday is 1/1/2000, now is 6/8/2018 -> (2018 - 2000) = 18
                // Day-of-year comparison ignores leap-day shifts, and fractions always use 365
                // days.
                if (asOf.DayOfYear < birthday.DayOfYear)
                {
                    int dayLeftInYear = birthday.DayOfYear - asOf.DayOfYear; //ex: 6/8/2018
                    ageYears--; //18 - 1 = 17
                    // Example: birthday day 160, asOf day 7, ageYears 18 gives 17 + (365 - 153) /
                    // 365, about 17.58.
                    age = (float)(ageYears + ((float)(365 - dayLeftInYear) / (float)365));//17 + ((365 - 153)/365 = 17 + (212 / 365);
                }
                else //same day or later
                {
                    int dayAfterBirthdate = (asOf.DayOfYear - birthday.DayOfYear); //160 days after June 8, 2000
                    if (dayAfterBirthdate > 0)
                    {
                        age = (float)(ageYears + ((float)dayAfterBirthdate / (float)365));//18 + (160/365) = 18.43
                    }
                    else //birthday is the same day
                    {
                        age = ageYears;
                    }
                }
            }
            return age;
        }
    }
}
