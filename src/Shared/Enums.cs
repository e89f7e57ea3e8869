namespace Bralerio.Shared.VMGold.MF
{
    /// <summary>
    /// The pre-sale report queries of the mutual-fund data layer. ComparativeSIPPerformance and
    /// COMPARATIVE_SIP_PERFORMANCE are one kind.
    /// </summary>
    public enum REPreSale
    {
        ComparativeSIPPerformance,
        GROWTH_CALCULATOR_FUND_BENCHMARK_DATA,
        HISTORICAL_SIP,
        SWP_PERFORMANCE,
        STPPerformance,
        FreedomULIP,
        MP,
        MFREPreSaleDALEx,
        COMPARATIVE_SIP_PERFORMANCE = ComparativeSIPPerformance
    }

    /// <summary>
    /// The pre-sale report queries of the insurance data layer.
    /// </summary>
    public enum MIREPreSale
    {
        CounselorMI
    }
}
