/*
 * Covers shared helpers: Financial.XIRR over an XIRRValues list, Financial.PV at zero and positive
 * rates, and ProcessParameters lookup by name through both Item and the indexer.
 */
using System;
using Bralerio.Shared;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class FrameworkTests
    {
        [Fact]
        public void XIRRTakesFlowsInAnyOrderAndSeveralOnOneDate()
        {
            XIRRValues flows = new XIRRValues();
            // Flows are added out of date order, with two outflows on one date, to show that
            // neither order nor duplicate dates matter.
            flows.Add(new XIRRValue(new DateTime(2022, 1, 1), 2100));
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), -1000));
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), -1000));
            // 2000 paid in grows to 2100 in 365 days.
            Assert.Equal(5.0, new Financial().XIRR(flows));
            // A loss of half in a year is -50%; flows that never turn positive have no rate.
            flows.Clear();
            flows.Add(new XIRRValue(new DateTime(2021, 1, 1), -1000));
            flows.Add(new XIRRValue(new DateTime(2022, 1, 1), 500));
            Assert.Equal(-50.0, new Financial().XIRR(flows));
            // A flow of nothing changes nothing, however early it is dated.
            flows.Add(new XIRRValue(new DateTime(1900, 1, 1), 0));
            Assert.Equal(-50.0, new Financial().XIRR(flows));
            // Drops the 500 inflow, leaving only the −1000 outflow and the zero flow.
            flows.RemoveAt(1);
            Assert.Equal(0.0, new Financial().XIRR(flows));
        }

        [Fact]
        public void PresentValueAtZeroAndPositiveRates()
        {
            // At a zero rate the present value is just the negated future value: −(−300000).
            Assert.Equal(300000.0, new Financial().PV(0, 3, 0, -300000, PaymentDue.EndOfPeriod));
            // 110 / 1.1 = 100, compared to 9 decimal places.
            Assert.Equal(100.0, new Financial().PV(0.1, 1, 0, -110, PaymentDue.EndOfPeriod), 9);
        }

        [Fact]
        public void ParametersAreFoundByNameAndCarryResultsBack()
        {
            // The name XIRR is given twice; Item and the indexer then find the same parameter, so
            // a value set through one is read back through the other.
            ProcessParameters parameters = TestDatabase.Parameters("XIRR", 0, "XIRR", 5);
            // An unknown name gives null from both Item and the indexer, not an exception.
            Assert.Null(parameters.Item("FromDate"));
            Assert.Null(parameters["FromDate"]);
            parameters.Item("XIRR").Value = 12.5;
            Assert.Equal(12.5, parameters["XIRR"].Value);
            parameters["XIRR"].Value = 7;
            Assert.Equal(7, parameters.Item("XIRR").Value);
        }
    }
}
