-- Sample data for the README commands: three funds with monthly NAVs from December 2020 to
-- December 2026, dividends on the dividend fund, a NAV factor on fund 514, a benchmark index,
-- one quotation for each quotation report and one counselling record.

INSERT INTO Fund (FundID, AMC, FundName, FundOpti, InceDate, BencID) VALUES
    (101, 'Alpha Mutual Fund', 'Alpha Equity Fund - Dividend', 'D', '2020-12-01', 1),
    (102, 'Alpha Mutual Fund', 'Alpha Liquid Fund - Growth', 'G', '2020-12-01', NULL),
    (514, 'Beta Mutual Fund', 'Beta Balanced Fund - Growth', 'G', '2020-12-01', NULL);

INSERT INTO NAV (FundID, NAVDate, NAV)
    WITH RECURSIVE m(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM m WHERE n < 72)
    SELECT 101, date('2020-12-01', '+' || n || ' months'), round(10 * pow(1.012, n) * (1 + 0.03 * ((n % 5) - 2) / 2), 4) FROM m
    UNION ALL SELECT 102, date('2020-12-01', '+' || n || ' months'), round(1000 * pow(1.005, n), 4) FROM m
    UNION ALL SELECT 514, date('2020-12-01', '+' || n || ' months'), round(20 * pow(1.008, n), 4) FROM m;

INSERT INTO Dividend (FundID, RecoDate, DiviAmou)
    WITH RECURSIVE h(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM h WHERE n < 10)
    SELECT 101, date('2021-06-15', '+' || (6 * n) || ' months'), 0.5 FROM h;

INSERT INTO NAVFactor (FundID, EffeDate, Factor) VALUES (514, '2020-12-01', 1.0), (514, '2023-06-01', 2.0);

INSERT INTO BenchMarkIndex (BencID, IndeDate, IndeValu)
    WITH RECURSIVE m(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM m WHERE n < 72)
    SELECT 1, date('2020-12-01', '+' || n || ' months'), round(10000 * pow(1.01, n), 2) FROM m;

-- FreedomULIPBL: quotation 1, a ten-year plan from age 30, monthly instalments of 5000.
INSERT INTO QuotationData (QuotID, QuotNumb, QuotDate, CustName, Age, Term, Premium, SumAssu, IsGrowComp, ApplyRiskGrowAt,
    RiskCovePC, RiskCoverGrowPC, ScenID, ModeOfPaym, EquiEntrLoad, BalaEntrLoad, DebtEntrLoad)
    VALUES (1, 'FU-1', '2026-11-02', 'Meera Rao', 30, 10, 500, 1000000, 1, 0, 100, 5, 1, 1, 2, 1, 0);
INSERT INTO FundInvestmentData (QuotID, InstAmou, Equity, Balanced, Debt)
    WITH RECURSIVE y(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM y WHERE n < 10) SELECT 1, 5000, 12, 9, 7 FROM y;
INSERT INTO InsuranceData (QuotID, RideType, RideSum, YearUpto) VALUES (1, 1, 500000, 10), (1, 2, 250000, 5), (1, 3, 300000, 10);
INSERT INTO CashFlowData (QuotID, CashYear, Amount) VALUES (1, 10, 50000);
INSERT INTO InvestmentpatternData (QuotID, RiskAppeID, RiskDesc, AgeFrom, AgeTo, Equity, Balanced, Debt) VALUES
    (1, 1, 'Aggressive', 18, 45, 70, 20, 10), (1, 2, 'Moderate', 46, 60, 50, 30, 20);
INSERT INTO PerformanceData (QuotID, ScenDetaID, ProjYear, Equity, Balanced, Debt)
    WITH RECURSIVE y(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM y WHERE n < 10) SELECT 1, n, CAST(n AS TEXT), 14, 10, 7 FROM y;
INSERT INTO RecommendedFundData (QuotID, FundName) VALUES (1, 'Alpha Equity Fund'), (1, 'Beta Balanced Fund');

-- MagicPlanDreamzBL: quotation 2, from age 35 over ten years, a child's education and marriage.
INSERT INTO QuotationData (QuotID, QuotNumb, QuotDate, CustName, Gender, Age, ScenID, ModeOfPaym, EquiEntrLoad, BalaEntrLoad,
    DebtEntrLoad, IsFundReco, IsMarkScen, ModiBy)
    VALUES (2, 'MP-2', '2026-04-01', 'Ravi Kumar', 'M', 35, 1, 1, 2, 1, 0, 1, 1, 1);
INSERT INTO ObjectiveData (QuotID, ObjeID, Objective, ChilName, ChilGend, ChilAge, YearFrom, YearTo, PresValu, FutuValu, Inflation, AnnuSIP) VALUES
    (2, 1, 'Higher Education Abroad', 'Asha', 'F', 10, 2034, 2035, 1000000, 1718000, 7, 60000),
    (2, 0, 'Child''s Marriage', 'Asha', 'F', 10, 2036, 2036, 800000, 1416000, 6, 40000);
INSERT INTO InvestmentpatternData (QuotID, RiskAppeID, RiskDesc, AgeFrom, AgeTo, Equity, Balanced, Debt) VALUES
    (2, 2, 'Moderate', 35, 40, 60, 30, 10), (2, 3, 'Conservative', 41, 45, 40, 40, 20);
INSERT INTO FundInvestmentData (QuotID, InstAmou, Equity, Balanced, Debt)
    WITH RECURSIVE y(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM y WHERE n < 10) SELECT 2, 250000, 12, 9, 7 FROM y;
INSERT INTO PerformanceData (QuotID, ScenDetaID, ProjYear, Equity, Balanced, Debt)
    WITH RECURSIVE y(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM y WHERE n < 10) SELECT 2, n + 1, CAST(2026 + n AS TEXT), 14, 10, 7 FROM y;
INSERT INTO RecommendedFundData (QuotID, FundName) VALUES (2, 'Alpha Equity Fund');

-- WealthMachineBL: quotation 3, from age 50 in 2026 to retirement at 55.
INSERT INTO QuotationData (QuotID, QuotNumb, QuotDate, CustName, Year, PresAge, RetiAge, NettInco, BasicExpe, LifeStylExpe,
    TotaExpe, SurpInco, InsuPrem, SecuInve, MFInve, BasiInflRate, LifeStylInflRate, MFInveBudgPC)
    VALUES (3, 'WM-3', '2026-01-15', 'Anil Shah', 2026, 50, 55, 1200000, 400000, 200000, 600000, 600000, 50000, 50000, 250000, 5, 7, 50);
INSERT INTO IncomeProjectionData (QuotID, AgeFrom, AgeTo, Growth) VALUES (3, 50, 52, 8), (3, 53, 55, 5);
INSERT INTO InvestmentpatternData (QuotID, RiskAppeID, RiskDesc, AgeFrom, AgeTo, Equity, Balanced, Debt) VALUES
    (3, 2, 'Moderate', 50, 52, 60, 30, 10), (3, 3, 'Conservative', 53, 55, 40, 40, 20);
INSERT INTO PerformanceData (QuotID, ScenDetaID, ProjYear, Equity, Balanced, Debt)
    WITH RECURSIVE y(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM y WHERE n < 5) SELECT 3, n + 1, CAST(2026 + n AS TEXT), 12, 9, 7 FROM y;
INSERT INTO RecommendedFundData (QuotID, FundName) VALUES (3, 'Beta Balanced Fund');

-- CounselorBLMI: counselling record 1 with an education item, a loan and a dream.
INSERT INTO CounselorMaster (CounselorID, BirtDate, AnnuTakeHome, BasiExpe, LifeStylExpe, InflRate, InteRate, EducInflRate,
    SuppYear, PensProv, AcciProt, MediProt, EmerExpe, FinaExpe, RunnCred)
    VALUES (1, '1982-05-20', 900000, 300000, 120000, 6, 8, 10, 15, 25000, 1000000, 500000, 200000, 100000, 50000);
INSERT INTO EducationData (CounselorID, Description, Amount, YearRema) VALUES (1, 'Daughter''s schooling', 80000, 8);
INSERT INTO LoansData (CounselorID, Description, Amount, YearRema) VALUES (1, 'Home Loan', 1500000, 12);
INSERT INTO DreamsData (CounselorID, Description, Amount, YearRema) VALUES (1, 'Family car', 800000, 4);
