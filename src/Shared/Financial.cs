using System;
using System.Collections.Generic;

namespace Bralerio.Shared
{
    /// <summary>
    /// When a payment falls within its period.
    /// </summary>
    public enum PaymentDue
    {
        EndOfPeriod = 0
    }

    /// <summary>
    /// A cash flow on a date: negative when paid in, positive when received.
    /// </summary>
    public class XIRRValue
    {
        /// <summary>
        /// Creates a cash flow of the amount on the date.
        /// </summary>
        public XIRRValue(DateTime date, double amount)
        {
            Date = date;
            Amount = amount;
        }

        /// <summary>
        /// The date of the flow.
        /// </summary>
        public DateTime Date { get; private set; }

        /// <summary>
        /// The amount of the flow.
        /// </summary>
        public double Amount { get; private set; }
    }

    /// <summary>
    /// The dated cash flows of one investment, in any order.
    /// </summary>
    public class XIRRValues : List<XIRRValue>
    {
    }

    /// <summary>
    /// Financial functions the reports use.
    /// </summary>
    public class Financial
    {
        /// <summary>
        /// The annual rate, in percent rounded to 2 places, at which the flows' present values on
        /// actual days / 365 add up to zero; 0 when no rate does. Flows of nothing are left out,
        /// whatever their date.
        /// </summary>
        public double XIRR(XIRRValues xirrValues)
        {
            DateTime firstDate = DateTime.MaxValue;
            foreach (XIRRValue xirrValue in xirrValues)
            {
                if (xirrValue.Amount != 0 && xirrValue.Date < firstDate)
                    firstDate = xirrValue.Date;
            }
            Func<double, double> presentValue = rate =>
            {
                double sum = 0;
                foreach (XIRRValue xirrValue in xirrValues)
                    if (xirrValue.Amount != 0)
                        sum += xirrValue.Amount / Math.Pow(1 + rate, (xirrValue.Date - firstDate).TotalDays / 365);
                return sum;
            };
            double low = -0.999999;
            double high = 1;
            // The rate is bracketed a power of ten at a time; flows with no rate give 0.
            while (Math.Sign(presentValue(low)) == Math.Sign(presentValue(high)))
            {
                if (high > 1e10)
                    return 0;
                low = high;
                high *= 10;
            }
            // Bisection: the rate lies between low and high, where the present value changes sign.
            for (int i = 0; i < 100; i++)
            {
                double middle = (low + high) / 2;
                if (Math.Sign(presentValue(middle)) == Math.Sign(presentValue(low)))
                    low = middle;
                else
                    high = middle;
            }
            return Math.Round((low + high) / 2 * 100, 2);
        }

        /// <summary>
        /// The present value of a future value and a periodic payment at the rate per period.
        /// </summary>
        public double PV(double rate, double nper, double pmt, double fv, PaymentDue due)
        {
            return Microsoft.VisualBasic.Financial.PV(rate, nper, pmt, fv, (Microsoft.VisualBasic.DueDate)due);
        }
    }

    /// <summary>
    /// Date conversions the data layer reads back.
    /// </summary>
    public static class DateLibrary
    {
        /// <summary>
        /// The date as "yyyy-MM-dd".
        /// </summary>
        public static string ConvertDateToInternational(DateTime date)
        {
            return date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
