using System.Data;
using Bralerio.AppServices.BusinessLogic.VMGold.MF;
using Bralerio.Shared.DataAccess;
using Bralerio.Shared.Report;
using Xunit;

namespace Bralerio.AppServices.Tests
{
    public class GrowthCalculatorFundBenchMarkBLTests
    {
        [Fact]
        public void FundAndBenchmarkSeriesInTheRange()
        {
            DataLib db = TestDatabase.Open();
            // Fund 2, its benchmark 8 and their values must not reach the report for fund 1.
            db.Insert("Fund", "FundID", 1, "BencID", 9);
            db.Insert("Fund", "FundID", 2, "BencID", 8);
            // NAVs are given out of date order, with one before FromDate and one after ToDate. The
            // rows come back in date order, inside the range.
            db.NAVs(1, "2023-12-29", 9, "2024-02-01", 11, "2024-01-02", 10, "2024-03-04", 12);
            db.NAVs(2, "2024-01-02", 50);
            db.Insert("BenchMarkIndex", "BencID", 9, "IndeDate", "2024-02-01", "IndeValu", 21000);
            db.Insert("BenchMarkIndex", "BencID", 9, "IndeDate", "2024-01-02", "IndeValu", 20000);
            db.Insert("BenchMarkIndex", "BencID", 8, "IndeDate", "2024-01-02", "IndeValu", 500);
            DataMembers members = new GrowthCalculatorFundBenchMarkBL(db).ProcessData(TestDatabase.Parameters(
                "FundID", 1, "FromDate", "2024-01-01", "ToDate", "2024-03-01"));
            DataSet report = members[0].DataSource;
            DataTable fund = report.Tables["Fund"];
            Assert.Equal(2, fund.Rows.Count);
            Assert.Equal(10.0, fund.Rows[0]["NAV"]);
            Assert.Equal(11.0, fund.Rows[1]["NAV"]);
            DataTable benchMark = report.Tables["BenchMark"];
            Assert.Equal(2, benchMark.Rows.Count);
            Assert.Equal(20000.0, benchMark.Rows[0]["IndeValu"]);
            // Benchmark rows are date-ordered too, whatever order they were inserted in.
            Assert.Equal("2024-02-01", benchMark.Rows[1]["IndeDate"]);
        }
    }
}
