-- The tables the data layer reads. Dates are "yyyy-MM-dd" text; amounts, rates and NAVs are REAL;
-- flags are INTEGER 0 or 1. Rows of a saved record are read back in the order they were saved.

CREATE TABLE Fund (FundID INTEGER, AMC TEXT, FundName TEXT, FundOpti TEXT, InceDate TEXT, BencID INTEGER);
CREATE TABLE NAV (FundID INTEGER, NAVDate TEXT, NAV REAL);
CREATE TABLE Dividend (FundID INTEGER, RecoDate TEXT, DiviAmou REAL);
CREATE TABLE NAVFactor (FundID INTEGER, EffeDate TEXT, Factor REAL);
CREATE TABLE BenchMarkIndex (BencID INTEGER, IndeDate TEXT, IndeValu REAL);

-- Quotations (FreedomULIPBL, MagicPlanDreamzBL, WealthMachineBL): each report reads the columns
-- of its own kind of plan.
CREATE TABLE QuotationData (QuotID INTEGER, QuotNumb TEXT, QuotDate TEXT, CustName TEXT, Gender TEXT,
    Age INTEGER, Term INTEGER, Premium REAL, SumAssu REAL, IsGrowComp INTEGER, ApplyRiskGrowAt INTEGER,
    RiskCovePC REAL, RiskCoverGrowPC REAL, ScenID INTEGER, ModeOfPaym INTEGER,
    EquiEntrLoad REAL, BalaEntrLoad REAL, DebtEntrLoad REAL, IsFundReco INTEGER, IsMarkScen INTEGER, ModiBy INTEGER,
    Year INTEGER, PresAge INTEGER, RetiAge INTEGER, NettInco REAL, BasicExpe REAL, LifeStylExpe REAL, TotaExpe REAL,
    SurpInco REAL, InsuPrem REAL, SecuInve REAL, MFInve REAL, BasiInflRate REAL, LifeStylInflRate REAL, MFInveBudgPC REAL);
CREATE TABLE FundInvestmentData (QuotID INTEGER, InstAmou REAL, Equity REAL, Balanced REAL, Debt REAL);
CREATE TABLE InsuranceData (QuotID INTEGER, RideType INTEGER, RideSum REAL, YearUpto INTEGER);
CREATE TABLE CashFlowData (QuotID INTEGER, CashYear INTEGER, Amount REAL);
CREATE TABLE InvestmentpatternData (QuotID INTEGER, RiskAppeID INTEGER, RiskDesc TEXT, AgeFrom INTEGER, AgeTo INTEGER,
    Equity REAL, Balanced REAL, Debt REAL);
CREATE TABLE PerformanceData (QuotID INTEGER, ScenDetaID INTEGER, ProjYear TEXT, Equity REAL, Balanced REAL, Debt REAL);
CREATE TABLE RecommendedFundData (QuotID INTEGER, FundName TEXT);
CREATE TABLE ObjectiveData (QuotID INTEGER, ObjeID INTEGER, Objective TEXT, ChilName TEXT, ChilGend TEXT, ChilAge INTEGER,
    YearFrom INTEGER, YearTo INTEGER, PresValu REAL, FutuValu REAL, Inflation REAL, AnnuSIP REAL);
CREATE TABLE IncomeProjectionData (QuotID INTEGER, AgeFrom INTEGER, AgeTo INTEGER, Growth REAL);

-- Counselling records (CounselorBLMI).
CREATE TABLE CounselorMaster (CounselorID INTEGER, BirtDate TEXT, AnnuTakeHome REAL, BasiExpe REAL, LifeStylExpe REAL,
    InflRate REAL, InteRate REAL, EducInflRate REAL, SuppYear INTEGER, PensProv REAL, AcciProt REAL, MediProt REAL,
    EmerExpe REAL, FinaExpe REAL, RunnCred REAL);
CREATE TABLE EducationData (CounselorID INTEGER, Description TEXT, Amount REAL, YearRema INTEGER);
CREATE TABLE LoansData (CounselorID INTEGER, Description TEXT, Amount REAL, YearRema INTEGER);
CREATE TABLE DreamsData (CounselorID INTEGER, Description TEXT, Amount REAL, YearRema INTEGER);
