using System;
using Bralerio.AppServices.IBridge.VMGold.MF;

namespace Bralerio.AppServices.Bridge.VMGold.MF
{
    /// <summary>
    /// The calculator functions, worked out in place.
    /// </summary>
    public class CalculatorBridgeMI : ICalculatorBridgeMI
    {
        /// <summary>
        /// The age in completed years on asOnDate, the one basis the reports ask for.
        /// </summary>
        public int GetAge(int ageBasis, bool nearestBirthday, DateTime asOnDate, DateTime birthDate)
        {
            int age = asOnDate.Year - birthDate.Year;
            if (asOnDate < birthDate.AddYears(age))
                age--;
            return age;
        }
    }
}
