using System;

namespace Bralerio.AppServices.IBridge.VMGold.MF
{
    /// <summary>
    /// The calculator functions the insurance reports call.
    /// </summary>
    public interface ICalculatorBridgeMI
    {
        /// <summary>
        /// The age on asOnDate of a person born on birthDate.
        /// </summary>
        int GetAge(int ageBasis, bool nearestBirthday, DateTime asOnDate, DateTime birthDate);
    }
}
