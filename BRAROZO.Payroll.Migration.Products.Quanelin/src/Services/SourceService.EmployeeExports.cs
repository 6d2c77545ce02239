using System;
using System.Collections.Generic;
using System.Linq;
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
    public partial class SourceService
    {
        /// <summary>
        /// Reads one pay frequency's employees from the payroll service and fills five shared
        /// response fields: employees, components, deductions, benefits and P11 histories. Each
        /// field starts empty for the pay frequency and is built up across its batches, and all
        /// five are set to null if anything throws. No partial set is kept.
        /// </summary>
        private void GetEmployees(int nPayrollNumber, CommonPayroll commonPayroll)
        {
            try
            {
                _quanelinGetEmployeeResponseEmployees = _quanelinGetEmployeeResponseComponents = _quanelinGetEmployeeResponseDeductions = _quanelinGetEmployeeResponseBenefits = _quanelinGetEmployeeResponseP11Histories = null;
                Client iPayHttpClient;
                iPayHttpClient = Client.Instance();

                ExportLayoutEmployee exportLayoutEmployees;
                exportLayoutEmployees = new ExportLayoutEmployee();
                // The array length must cover the highest slot used, which is 388. Slot 249 is
                // never set in this method. Whether it stays null depends on
                // AddYtdNiTableVariables.
                exportLayoutEmployees.ExportVariables = new ExportVariable[389];
                exportLayoutEmployees.ExportVariables[0] = new ExportVariable(8170, 0); // Device ID
                exportLayoutEmployees.ExportVariables[1] = new ExportVariable(310, 0); // Pay Ref
                exportLayoutEmployees.ExportVariables[2] = new ExportVariable(360, 0); // forenames
                exportLayoutEmployees.ExportVariables[3] = new ExportVariable(361, 0); // Surname
                exportLayoutEmployees.ExportVariables[4] = new ExportVariable(370, 0); // Gender
                exportLayoutEmployees.ExportVariables[5] = new ExportVariable(340, 0); // Date Of Birth  [LOADED IN INITIAL EMPLOYEE LOAD]
                exportLayoutEmployees.ExportVariables[6] = new ExportVariable(2150, 0); // Email Address
                exportLayoutEmployees.ExportVariables[7] = new ExportVariable(590, 0); // Payslip Ref Number
                exportLayoutEmployees.ExportVariables[8] = new ExportVariable(440, 0); // Works Number
                exportLayoutEmployees.ExportVariables[9] = new ExportVariable(2310, 0); // P45 Leaver
                exportLayoutEmployees.ExportVariables[10] = new ExportVariable(450, 0); // Title
                exportLayoutEmployees.ExportVariables[11] = new ExportVariable(460, 0); // Tax Code
                exportLayoutEmployees.ExportVariables[12] = new ExportVariable(390, 0); // Tax Code Start Date
                exportLayoutEmployees.ExportVariables[13] = new ExportVariable(400, 0); // Tax Code Change Date
                exportLayoutEmployees.ExportVariables[14] = new ExportVariable(410, 0); // Starter Leaver Indicator
                exportLayoutEmployees.ExportVariables[15] = new ExportVariable(420, 0); // Starter Start Date
                exportLayoutEmployees.ExportVariables[16] = new ExportVariable(430, 0); // Starter Master
                exportLayoutEmployees.ExportVariables[17] = new ExportVariable(431, 0); // Leaver Date
                exportLayoutEmployees.ExportVariables[18] = new ExportVariable(520, 0); // Taxable Pay Basis
                exportLayoutEmployees.ExportVariables[19] = new ExportVariable(920, 0); // Initial PAYE Basis
                exportLayoutEmployees.ExportVariables[20] = new ExportVariable(940, 0); // Tax Deducted To Date Basis
                exportLayoutEmployees.ExportVariables[21] = new ExportVariable(930, 0); // 'Normal' PAYE Basis
                exportLayoutEmployees.ExportVariables[22] = new ExportVariable(960, 0); // 'Week 1 Month 1' PAYE Basis
                exportLayoutEmployees.ExportVariables[23] = new ExportVariable(580, 0); // Taxable Pay To Date
                exportLayoutEmployees.ExportVariables[24] = new ExportVariable(560, 0); // Std NIC Cat Ltr
                exportLayoutEmployees.ExportVariables[25] = new ExportVariable(570, 0); // NIC Cat To Date
                exportLayoutEmployees.ExportVariables[26] = new ExportVariable(435, 0); // Last Src Date
                exportLayoutEmployees.ExportVariables[27] = new ExportVariable(490, 0); // Base Hours
                exportLayoutEmployees.ExportVariables[28] = new ExportVariable(470, 0); // Department Code
                exportLayoutEmployees.ExportVariables[29] = new ExportVariable(320, 0); // NI Number
                exportLayoutEmployees.ExportVariables[30] = new ExportVariable(7190, 0); // Employment Cal cStatus
                exportLayoutEmployees.ExportVariables[31] = new ExportVariable(670, 0); // Payment And Pension Basis
                exportLayoutEmployees.ExportVariables[32] = new ExportVariable(680, 0); // Payment Cess Basis
                exportLayoutEmployees.ExportVariables[33] = new ExportVariable(690, 0); // 'Normal' Payment Pension Basis
                exportLayoutEmployees.ExportVariables[34] = new ExportVariable(700, 0); // Pensionable Earnings Modifiable For W+
                exportLayoutEmployees.ExportVariables[35] = new ExportVariable(720, 0); // Annual Payment And Pension Cap
                exportLayoutEmployees.ExportVariables[36] = new ExportVariable(770, 0); // Payment And Pension Cess Capping Enforce
                exportLayoutEmployees.ExportVariables[37] = new ExportVariable(600, 0); // 'Normal' Rate Of Pay
                exportLayoutEmployees.ExportVariables[38] = new ExportVariable(602, 0); // Second Rate Of Pay
                exportLayoutEmployees.ExportVariables[39] = new ExportVariable(603, 0); // Third Rate Of Pay
                exportLayoutEmployees.ExportVariables[40] = new ExportVariable(6800, 0); // No of Taxable Benefits
                exportLayoutEmployees.ExportVariables[41] = new ExportVariable(7250, 0); // NIC Table
                exportLayoutEmployees.ExportVariables[42] = new ExportVariable(7003, 0); // Scottish Tac on Basis Reference
                exportLayoutEmployees.ExportVariables[43] = new ExportVariable(7340, 0); // Final Period To Date
                exportLayoutEmployees.ExportVariables[44] = new ExportVariable(7006, 0); // Scottish Pay Basis
                exportLayoutEmployees.ExportVariables[45] = new ExportVariable(7007, 0); // Scottish Tax Basis
                exportLayoutEmployees.ExportVariables[46] = new ExportVariable(6810, 0); // Tax Code Basis
                exportLayoutEmployees.ExportVariables[47] = new ExportVariable(6820, 0); // Benefit Code
                exportLayoutEmployees.ExportVariables[48] = new ExportVariable(6830, 0); // Benefit Amount
                exportLayoutEmployees.ExportVariables[49] = new ExportVariable(622, 0); // Normal Hours
                exportLayoutEmployees.ExportVariables[50] = new ExportVariable(621, 0); // Contracted Hours
                exportLayoutEmployees.ExportVariables[51] = new ExportVariable(2610, 0); // Hourly Rate 2
                exportLayoutEmployees.ExportVariables[52] = new ExportVariable(2620, 0); // Hourly Rate 3
                exportLayoutEmployees.ExportVariables[53] = new ExportVariable(1242, 0); // Non-Taxable Pay to Date [LOADED IN GET P02 VALUES]
                exportLayoutEmployees.ExportVariables[54] = new ExportVariable(2340, 0); // N.I.C. Basis [LOADED IN GET P02 VALUES]
                exportLayoutEmployees.ExportVariables[55] = new ExportVariable(1241, 0); // Gross Pay To Date [LOADED IN GET P02 VALUES]
                exportLayoutEmployees.ExportVariables[56] = new ExportVariable(660, 0); // Tax and NI Basis [LOADED IN GET P02 VALUES]
                exportLayoutEmployees.ExportVariables[57] = new ExportVariable(1240, 0); // Net Pay To Date [LOADED IN GET P02 VALUES]
                exportLayoutEmployees.ExportVariables[58] = new ExportVariable(1690, 0); // Net Pay
                exportLayoutEmployees.ExportVariables[59] = new ExportVariable(1650, 0); // Gross Pay This Period
                exportLayoutEmployees.ExportVariables[60] = new ExportVariable(1400, 0); // Taxable Gross Pay
                exportLayoutEmployees.ExportVariables[61] = new ExportVariable(1110, 0); // Employee NICs
                exportLayoutEmployees.ExportVariables[62] = new ExportVariable(1120, 0); // Employer NICs
                exportLayoutEmployees.ExportVariables[63] = new ExportVariable(1112, 0); // Current Employee NICs
                exportLayoutEmployees.ExportVariables[64] = new ExportVariable(1103, 0); // Current Employee NICs Over Earnings [PAYROLL: NIC YEM]
                exportLayoutEmployees.ExportVariables[65] = new ExportVariable(1104, 0); // Current Employee NICs Over Category A
                exportLayoutEmployees.ExportVariables[66] = new ExportVariable(1129, 0); // Current Secondary Employer Rebate
                exportLayoutEmployees.ExportVariables[67] = new ExportVariable(1115, 0); // Current NIC BASIC
                exportLayoutEmployees.ExportVariables[68] = new ExportVariable(1117, 0); // Current NIC DIFFERENTIAL
                exportLayoutEmployees.ExportVariables[69] = new ExportVariable(1170, 0); // Pension Employer's Contribution
                exportLayoutEmployees.ExportVariables[70] = new ExportVariable(1180, 0); // Pension Employee's Contribution
                exportLayoutEmployees.ExportVariables[71] = new ExportVariable(2740, 0); // Pension Employee's Contribution Net
                exportLayoutEmployees.ExportVariables[72] = new ExportVariable(1140, 0); // Pension Employee's Contribution
                exportLayoutEmployees.ExportVariables[73] = new ExportVariable(1150, 0); // Pension Employer's Contribution
                exportLayoutEmployees.ExportVariables[74] = new ExportVariable(2740, 0); // Pension Employee's Contribution Net
                exportLayoutEmployees.ExportVariables[75] = new ExportVariable(1200, 0); // Tax Paid This Period
                exportLayoutEmployees.ExportVariables[76] = new ExportVariable(1210, 0); // Taxable Pay This Period
                exportLayoutEmployees.ExportVariables[77] = new ExportVariable(2590, 0); // Employee NICs Non Contributory
                exportLayoutEmployees.ExportVariables[78] = new ExportVariable(2600, 0); // Employer NICs Non Contributory
                exportLayoutEmployees.ExportVariables[79] = new ExportVariable(3116, 0); // Student Loan Amount
                exportLayoutEmployees.ExportVariables[80] = new ExportVariable(3118, 0); // Plan 2 Student Loan Amount
                exportLayoutEmployees.ExportVariables[81] = new ExportVariable(3120, 0); // Post Grad Student Loan
                exportLayoutEmployees.ExportVariables[82] = new ExportVariable(2530, 0); // Total Deductions
                exportLayoutEmployees.ExportVariables[83] = new ExportVariable(3080, 0); // Benefits In Kind to date
                exportLayoutEmployees.ExportVariables[84] = new ExportVariable(3100, 0); // Plan 1 Student Loan
                exportLayoutEmployees.ExportVariables[85] = new ExportVariable(3121, 0); // Post Grad Student Loan Repaymen
                exportLayoutEmployees.ExportVariables[86] = new ExportVariable(2683, 0); // Employee's Working Pattern [LOADED IN UPDATE EMPLOYEE PATTERN]
                exportLayoutEmployees.ExportVariables[87] = new ExportVariable(2630, 0); // Total Additions
                exportLayoutEmployees.ExportVariables[88] = new ExportVariable(2629, 0); // Hourly Rate 1
                // This call is expected to fill slots 89 to 248. Explicit slots start again at
                // 250, so changing how many slots the helper writes means moving every later
                // index.
                AddYtdNiTableVariables(exportLayoutEmployees.ExportVariables); // 89 - 248 Ytd NI per table and total values

                exportLayoutEmployees.ExportVariables[250] = new ExportVariable(2740, 0); // Net Pension Contributions  [PAYROLL: NET PENSION]
                exportLayoutEmployees.ExportVariables[251] = new ExportVariable(2730, 0); // Net Pension Contributions This Period [PAYROLL: NET PENSION]
                exportLayoutEmployees.ExportVariables[252] = new ExportVariable(1870, 0); // Student Loan Recovery Period To Date [PAYROLL: STUDENT LOAN PERIOD]
                exportLayoutEmployees.ExportVariables[253] = new ExportVariable(1830, 0); // Student Loan Recovery Amount To Date [PAYROLL: STUDENT LOAN AMOUNT]
                exportLayoutEmployees.ExportVariables[254] = new ExportVariable(1831, 0); // Plan 2 Student Loan Recovery Amount To Date
                exportLayoutEmployees.ExportVariables[255] = new ExportVariable(1881, 0); // Student Loan Recovery This Period
                exportLayoutEmployees.ExportVariables[256] = new ExportVariable(1832, 0); // Post Graduate Loan Recovery Amount To Date
                exportLayoutEmployees.ExportVariables[257] = new ExportVariable(2394, 0); // Employee's Additional NICs
                exportLayoutEmployees.ExportVariables[258] = new ExportVariable(2393, 0); // Employer's Additional NICs
                                                                                           // From 259 to 274 [PAYROLL: GET EMPLOYEE COMPONENTS]
                exportLayoutEmployees.ExportVariables[259] = new ExportVariable(6270, 1); // Payment Type
                exportLayoutEmployees.ExportVariables[260] = new ExportVariable(6290, 1); // Actual Value
                exportLayoutEmployees.ExportVariables[261] = new ExportVariable(6300, 1); // Factor
                exportLayoutEmployees.ExportVariables[262] = new ExportVariable(6310, 1); // Output Value
                exportLayoutEmployees.ExportVariables[263] = new ExportVariable(6280, 1); // Summarise To
                exportLayoutEmployees.ExportVariables[264] = new ExportVariable(6270, 2); // Payment Type
                exportLayoutEmployees.ExportVariables[265] = new ExportVariable(6290, 2); // Actual Value
                exportLayoutEmployees.ExportVariables[266] = new ExportVariable(6300, 2); // Factor
                exportLayoutEmployees.ExportVariables[267] = new ExportVariable(6310, 2); // Output Value
                exportLayoutEmployees.ExportVariables[268] = new ExportVariable(6280, 2); // Summarise To
                exportLayoutEmployees.ExportVariables[269] = new ExportVariable(6270, 3); // Payment Type
                exportLayoutEmployees.ExportVariables[270] = new ExportVariable(6290, 3); // Actual Value
                exportLayoutEmployees.ExportVariables[271] = new ExportVariable(6300, 3); // Factor
                exportLayoutEmployees.ExportVariables[272] = new ExportVariable(6310, 3); // Output Value
                exportLayoutEmployees.ExportVariables[273] = new ExportVariable(6280, 3); // Summarise To
                                                                                          // From 274 to 386 [PAYROLL: GET EMPLOYEE DEDUCTIONS]
                exportLayoutEmployees.ExportVariables[274] = new ExportVariable(7730, 0); // Supplier Number Name
                exportLayoutEmployees.ExportVariables[275] = new ExportVariable(7711, 0); // Payee Reference Number
                exportLayoutEmployees.ExportVariables[276] = new ExportVariable(7720, 0); // Supplier Reference
                exportLayoutEmployees.ExportVariables[277] = new ExportVariable(7712, 0); // Payee Alt Reference
                exportLayoutEmployees.ExportVariables[278] = new ExportVariable(2530, 0); // Total Deductions
                exportLayoutEmployees.ExportVariables[279] = new ExportVariable(7710, 0); // Payment Sort Code
                exportLayoutEmployees.ExportVariables[280] = new ExportVariable(7930, 0); // Supplier Number Name
                exportLayoutEmployees.ExportVariables[281] = new ExportVariable(7911, 0); // Payee Reference Number
                exportLayoutEmployees.ExportVariables[282] = new ExportVariable(7920, 0); // Supplier Reference
                exportLayoutEmployees.ExportVariables[283] = new ExportVariable(7912, 0); // Payee Alt Reference
                exportLayoutEmployees.ExportVariables[284] = new ExportVariable(3080, 0); // Benefits In Kind to Date
                exportLayoutEmployees.ExportVariables[285] = new ExportVariable(7910, 0); // Payment Sort Code
                exportLayoutEmployees.ExportVariables[286] = new ExportVariable(7940, 0); // Payment Reference
                exportLayoutEmployees.ExportVariables[287] = new ExportVariable(7830, 0); // Supplier Number Name
                exportLayoutEmployees.ExportVariables[288] = new ExportVariable(7821, 0); // Payee Reference Number
                exportLayoutEmployees.ExportVariables[289] = new ExportVariable(7820, 0); // Supplier Reference
                exportLayoutEmployees.ExportVariables[290] = new ExportVariable(7822, 0); // Payee Alt Reference
                exportLayoutEmployees.ExportVariables[291] = new ExportVariable(3120, 0); // Accumulated Post Grad Student Loan
                exportLayoutEmployees.ExportVariables[292] = new ExportVariable(7840, 0); // Payment Sort Code
                exportLayoutEmployees.ExportVariables[293] = new ExportVariable(7823, 0); // Payment Reference
                exportLayoutEmployees.ExportVariables[294] = new ExportVariable(7824, 0); // HMRC Payment Ref
                exportLayoutEmployees.ExportVariables[295] = new ExportVariable(8030, 0); // Supplier Number Name
                exportLayoutEmployees.ExportVariables[296] = new ExportVariable(8021, 0); // Payee Reference Number
                exportLayoutEmployees.ExportVariables[297] = new ExportVariable(8020, 0); // Supplier Reference
                exportLayoutEmployees.ExportVariables[298] = new ExportVariable(8022, 0); // Payee Alt Reference
                exportLayoutEmployees.ExportVariables[299] = new ExportVariable(3100, 0); // Accumulated Student Loan Repayments
                exportLayoutEmployees.ExportVariables[300] = new ExportVariable(8040, 0); // Payment Sort Code
                exportLayoutEmployees.ExportVariables[301] = new ExportVariable(8023, 0); // Payment Reference
                exportLayoutEmployees.ExportVariables[302] = new ExportVariable(8024, 0); // HMRC Payment Ref
                exportLayoutEmployees.ExportVariables[303] = new ExportVariable(7891, 0); // Loan Type
                exportLayoutEmployees.ExportVariables[304] = new ExportVariable(7899, 0); // Alt Loan Number
                exportLayoutEmployees.ExportVariables[305] = new ExportVariable(7892, 0); // Loan Ref No
                exportLayoutEmployees.ExportVariables[306] = new ExportVariable(7900, 0); // Loan Number
                exportLayoutEmployees.ExportVariables[307] = new ExportVariable(3116, 0); // Accumulated Student Loan Amount
                exportLayoutEmployees.ExportVariables[308] = new ExportVariable(7827, 0); // Ref 4
                exportLayoutEmployees.ExportVariables[309] = new ExportVariable(7825, 0); // Ref 2
                exportLayoutEmployees.ExportVariables[310] = new ExportVariable(7901, 0); // Loan Type
                exportLayoutEmployees.ExportVariables[311] = new ExportVariable(7826, 0); // Ref 3
                exportLayoutEmployees.ExportVariables[312] = new ExportVariable(3118, 0); // Accumulated Plan 2 Student Loan Amount
                exportLayoutEmployees.ExportVariables[313] = new ExportVariable(7903, 0); // Alt Loan Number
                exportLayoutEmployees.ExportVariables[314] = new ExportVariable(7828, 0); // Ref 5
                exportLayoutEmployees.ExportVariables[315] = new ExportVariable(8151, 0); // Employee Loan Number
                exportLayoutEmployees.ExportVariables[316] = new ExportVariable(8152, 0); // Employer Loan Number
                exportLayoutEmployees.ExportVariables[317] = new ExportVariable(8161, 0); // Employee Amount To Recover
                exportLayoutEmployees.ExportVariables[318] = new ExportVariable(8153, 0); // Loan End Date
                exportLayoutEmployees.ExportVariables[319] = new ExportVariable(3121, 0); // Accumulated Post Grad Student Loan Repaymen
                exportLayoutEmployees.ExportVariables[320] = new ExportVariable(8164, 0); // Loan Deferment End Date
                exportLayoutEmployees.ExportVariables[321] = new ExportVariable(6350, 1); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[322] = new ExportVariable(6340, 1); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[323] = new ExportVariable(6370, 1); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[324] = new ExportVariable(6371, 1); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[325] = new ExportVariable(6380, 1); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[326] = new ExportVariable(6410, 1); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[327] = new ExportVariable(6390, 1); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[328] = new ExportVariable(6440, 1); // Non Cash Period n
                exportLayoutEmployees.ExportVariables[329] = new ExportVariable(6350, 2); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[330] = new ExportVariable(6340, 2); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[331] = new ExportVariable(6370, 2); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[332] = new ExportVariable(6371, 2); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[333] = new ExportVariable(6380, 2); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[334] = new ExportVariable(6410, 2); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[335] = new ExportVariable(6390, 2); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[336] = new ExportVariable(6440, 2); // Non Cash Period n
                exportLayoutEmployees.ExportVariables[337] = new ExportVariable(6350, 3); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[338] = new ExportVariable(6340, 3); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[339] = new ExportVariable(6370, 3); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[340] = new ExportVariable(6371, 3); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[341] = new ExportVariable(6380, 3); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[342] = new ExportVariable(6410, 3); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[343] = new ExportVariable(6390, 3); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[344] = new ExportVariable(6440, 3); // Non Cash Period n
                // VOLUNTARY DEDUCTIONS BLI(6350, 4); IT(6365, 4); NIC(6360, 4)
                exportLayoutEmployees.ExportVariables[345] = new ExportVariable(6350, 4); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[346] = new ExportVariable(6340, 4); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[347] = new ExportVariable(6370, 4); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[348] = new ExportVariable(6371, 4); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[349] = new ExportVariable(6380, 4); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[350] = new ExportVariable(6410, 4); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[351] = new ExportVariable(6390, 4); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[352] = new ExportVariable(6440, 4); // Non Cash Period n
                                                                                          // TAX ONLY BLI(6350, 5); IT(6365, 5); NIC(6360, 5)
                exportLayoutEmployees.ExportVariables[353] = new ExportVariable(6350, 5); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[354] = new ExportVariable(6340, 5); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[355] = new ExportVariable(6370, 5); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[356] = new ExportVariable(6371, 5); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[357] = new ExportVariable(6380, 5); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[358] = new ExportVariable(6410, 5); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[359] = new ExportVariable(6390, 5); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[360] = new ExportVariable(6440, 5); // Non Cash Period n
                                                                                          // TAX AND NIC BLI(6350, 6); IT(6365, 6); NIC(6360, 6)
                exportLayoutEmployees.ExportVariables[361] = new ExportVariable(6350, 6); // Amount Period n Off Payroll
                exportLayoutEmployees.ExportVariables[362] = new ExportVariable(6340, 6); // Amount Period n On Payroll
                exportLayoutEmployees.ExportVariables[363] = new ExportVariable(6370, 6); // Factor Period n Off Payroll
                exportLayoutEmployees.ExportVariables[364] = new ExportVariable(6371, 6); // Factor Period n Off Payroll Ni
                exportLayoutEmployees.ExportVariables[365] = new ExportVariable(6380, 6); // Factor Period n On Payroll
                exportLayoutEmployees.ExportVariables[366] = new ExportVariable(6410, 6); // NIC Modifiable Flag Period n
                exportLayoutEmployees.ExportVariables[367] = new ExportVariable(6390, 6); // Benefit Period n Off Payroll
                exportLayoutEmployees.ExportVariables[368] = new ExportVariable(6440, 6); // Non Cash Period n
                                                                                          // From 369 to 384 [PAYROLL: GET EMPLOYEE ADDITIONS]
                exportLayoutEmployees.ExportVariables[369] = new ExportVariable(2220, 0); // Payee First Forename _370
                exportLayoutEmployees.ExportVariables[370] = new ExportVariable(2230, 0); // Payee Second Forename _310 = 2220
                exportLayoutEmployees.ExportVariables[371] = new ExportVariable(1430, 0); // Gross Pay to Date
                exportLayoutEmployees.ExportVariables[372] = new ExportVariable(1440, 0); // Net Pay To Date
                exportLayoutEmployees.ExportVariables[373] = new ExportVariable(2510, 0); // Total Additions
                exportLayoutEmployees.ExportVariables[374] = new ExportVariable(7921, 0); // Sort Code Account Number
                exportLayoutEmployees.ExportVariables[375] = new ExportVariable(8019, 0); // BACS Date Read From File
                exportLayoutEmployees.ExportVariables[376] = new ExportVariable(623, 0); // Hours This Period
                exportLayoutEmployees.ExportVariables[377] = new ExportVariable(8184, 0); // Device ID 2
                exportLayoutEmployees.ExportVariables[378] = new ExportVariable(8172, 0); // Device Temp ID
                exportLayoutEmployees.ExportVariables[379] = new ExportVariable(8181, 0); // Privatised Employee Info ID
                exportLayoutEmployees.ExportVariables[380] = new ExportVariable(8182, 0); // Old Device ID
                exportLayoutEmployees.ExportVariables[381] = new ExportVariable(3123, 0); // Accumulated Student Loan Repayments
                exportLayoutEmployees.ExportVariables[382] = new ExportVariable(8173, 0); // Segment
                // The second ExportVariable argument selects an occurrence. Here occurrences 1 to
                // 3 each repeat the same five component variables, and later blocks repeat eight
                // deduction variables for occurrences 1 to 6. Keep each block's variables
                // contiguous and in the same order.
                exportLayoutEmployees.ExportVariables[387] = new ExportVariable(8179, 0); // Site IDs
                exportLayoutEmployees.ExportVariables[388] = new ExportVariable(8180, 0); // Resource IDs
                exportLayoutEmployees.ExportVariables[383] = new ExportVariable(8176, 0); // Device IDs Single Maintenance Edit Once Paid
                exportLayoutEmployees.ExportVariables[384] = new ExportVariable(8177, 0); // Device IDs Single Maintenance Edit Once Paid Out
                exportLayoutEmployees.ExportVariables[385] = new ExportVariable(8178, 0); // Device IDs Single Maintenance Affect Employee Access
                exportLayoutEmployees.ExportVariables[386] = new ExportVariable(8191, 0); // Employee ETUs

                // BaseFileType chooses which record set the service exports. The later layouts use
                // 16, 17, 4 and 3 for components, deductions, benefits and histories.
                exportLayoutEmployees.BaseFileType = 0; // Employees
                exportLayoutEmployees.IncludeArchived = false;
                // Leavers and live employees are both included, and archived ones are left out.
                // The other four layouts repeat the same flags.
                exportLayoutEmployees.IncludeLeaver = true;
                exportLayoutEmployees.IncludeLive = true;
                exportLayoutEmployees.SalaryFigure = 1; // Current Salary

                List<List<GetEmployee>> employeeBatches;
                employeeBatches = new List<List<GetEmployee>>();
                List<GetEmployee> employeeBatch;
                employeeBatch = new List<GetEmployee>();
                // Only employees whose mapped pay frequency matches this payroll's frequency are
                // requested. Each batch is closed as soon as it reaches _employeeBatchSize. For
                // example, 25 matches with a size of 10 give batches of 10, 10 and 5.
                for (int i = 0; i < _quanelinAllEmployees.GetAllEmployeesResponse.Length; i++)
                {
                    GetAllEmployeesResponse getAllEmployeesResponse;
                    getAllEmployeesResponse = _quanelinAllEmployees.GetAllEmployeesResponse[i];
                    if (GetPayFrequency(getAllEmployeesResponse.PayFrequency) == commonPayroll.Frequency)
                    {
                        GetEmployee getEmployee;
                        getEmployee = new GetEmployee();
                        getEmployee.DateOfBirth = getAllEmployeesResponse.DateOfBirth;
                        getEmployee.EmployeeNumber = getAllEmployeesResponse.EmployeeNumber;
                        getEmployee.NiNumber = getAllEmployeesResponse.NiNumber;
                        getEmployee.QuanelinEmployeeId = getAllEmployeesResponse.QuanelinEmployeeId;
                        employeeBatch.Add(getEmployee);
                        // An equality test is used because the batch grows by one at a time, so it
                        // reaches the size exactly. A size of zero or less would never match, and
                        // every match would end up in the single final batch.
                        if (employeeBatch.Count == _employeeBatchSize)
                        {
                            employeeBatches.Add(employeeBatch);
                            employeeBatch = new List<GetEmployee>();
                        }
                    }
                }
                // The last, partly filled batch is added here. When no employee matches, there are
                // no batches and no requests are sent.
                if (employeeBatch.Count != 0)
                {
                    employeeBatches.Add(employeeBatch);
                }

                /* Get Employee */
                foreach (List<GetEmployee> getEmployees in employeeBatches)
                {
                    QuanelinGetEmployeeRequest quanelinGetEmployeesRequest;
                    quanelinGetEmployeesRequest = new QuanelinGetEmployeeRequest(exportLayoutEmployees, getEmployees.ToArray(), nPayrollNumber);
                    string employeesRequestJson;
                    employeesRequestJson = quanelinGetEmployeesRequest.ToQuanelinJsonString();
                    var employeesResponse = iPayHttpClient.PostResponse(Client.EmployeeEndpoint, employeesRequestJson);
                    QuanelinGetEmployeeResponse quanelinGetEmployeesResponse;
                    quanelinGetEmployeesResponse = employeesResponse.Content.JConvert<QuanelinGetEmployeeResponse>();
                    // The field is created on the pay frequency's first batch and then extended by
                    // each batch after it.
                    if (_quanelinGetEmployeeResponseEmployees == null)
                    {
                        _quanelinGetEmployeeResponseEmployees = new QuanelinGetEmployeeResponse();
                        _quanelinGetEmployeeResponseEmployees.GetEmployeesExport = new GetEmployeesExport[0];
                    }
                    // Concat walks the batch's GetEmployeesExport, so a response that lacks that
                    // array throws. That sends control to the catch, which clears every result.
                    _quanelinGetEmployeeResponseEmployees.GetEmployeesExport = _quanelinGetEmployeeResponseEmployees.GetEmployeesExport.Concat(quanelinGetEmployeesResponse.GetEmployeesExport).ToArray();
                }

                /* Get Employee Components */
                ExportLayoutEmployee exportLayoutEmployeeComponent;
                exportLayoutEmployeeComponent = new ExportLayoutEmployee();
                exportLayoutEmployeeComponent.ExportVariables = new ExportVariable[5];
                exportLayoutEmployeeComponent.ExportVariables[0] = new ExportVariable(310, 0); // Pay Ref
                exportLayoutEmployeeComponent.ExportVariables[1] = new ExportVariable(9610, 0); // Payroll No
                exportLayoutEmployeeComponent.ExportVariables[2] = new ExportVariable(9690, 0); // Sequence No
                exportLayoutEmployeeComponent.ExportVariables[3] = new ExportVariable(9720, 0); // Variable Cost Value
                exportLayoutEmployeeComponent.ExportVariables[4] = new ExportVariable(9750, 0); // Sort Order
                exportLayoutEmployeeComponent.BaseFileType = 16; // Employee Additions
                exportLayoutEmployeeComponent.IncludeArchived = false;
                exportLayoutEmployeeComponent.IncludeLeaver = true;
                exportLayoutEmployeeComponent.IncludeLive = true;
                exportLayoutEmployeeComponent.SalaryFigure = 1; // Current Salary

                foreach (List<GetEmployee> getEmployees in employeeBatches)
                {
                    QuanelinGetEmployeeRequest quanelinGetEmployeesRequest;
                    quanelinGetEmployeesRequest = new QuanelinGetEmployeeRequest(exportLayoutEmployeeComponent, getEmployees.ToArray(), nPayrollNumber);
                    string employeesRequestJson;
                    employeesRequestJson = quanelinGetEmployeesRequest.ToQuanelinJsonString();
                    var employeesResponse = iPayHttpClient.PostResponse(Client.EmployeeEndpoint, employeesRequestJson);
                    QuanelinGetEmployeeResponse quanelinGetEmployeesResponse;
                    quanelinGetEmployeesResponse = employeesResponse.Content.JConvert<QuanelinGetEmployeeResponse>();
                    if (_quanelinGetEmployeeResponseComponents == null)
                    {
                        _quanelinGetEmployeeResponseComponents = new QuanelinGetEmployeeResponse();
                        _quanelinGetEmployeeResponseComponents.GetEmployeesExport = new GetEmployeesExport[0];
                    }
                    _quanelinGetEmployeeResponseComponents.GetEmployeesExport = _quanelinGetEmployeeResponseComponents.GetEmployeesExport.Concat(quanelinGetEmployeesResponse.GetEmployeesExport).ToArray();
                }

                // Get Employee Deductions
                ExportLayoutEmployee exportLayoutEmployeeDeduction;
                exportLayoutEmployeeDeduction = new ExportLayoutEmployee();
                exportLayoutEmployeeDeduction.ExportVariables = new ExportVariable[4];
                exportLayoutEmployeeDeduction.ExportVariables[0] = new ExportVariable(310, 0); // Pay Ref
                exportLayoutEmployeeDeduction.ExportVariables[1] = new ExportVariable(9810, 0); // Payroll No
                exportLayoutEmployeeDeduction.ExportVariables[2] = new ExportVariable(9890, 0); // Sequence No
                exportLayoutEmployeeDeduction.ExportVariables[3] = new ExportVariable(9950, 0); // Sort Order
                exportLayoutEmployeeDeduction.BaseFileType = 17; // Employee Deductions
                exportLayoutEmployeeDeduction.IncludeArchived = false;
                exportLayoutEmployeeDeduction.IncludeLeaver = true;
                exportLayoutEmployeeDeduction.IncludeLive = true;
                exportLayoutEmployeeDeduction.SalaryFigure = 1; // Current Salary

                foreach (List<GetEmployee> getEmployees in employeeBatches)
                {
                    QuanelinGetEmployeeRequest quanelinGetEmployeesRequest;
                    quanelinGetEmployeesRequest = new QuanelinGetEmployeeRequest(exportLayoutEmployeeDeduction, getEmployees.ToArray(), nPayrollNumber);
                    string employeesRequestJson;
                    employeesRequestJson = quanelinGetEmployeesRequest.ToQuanelinJsonString();
                    var employeesResponse = iPayHttpClient.PostResponse(Client.EmployeeEndpoint, employeesRequestJson);
                    QuanelinGetEmployeeResponse quanelinGetEmployeesResponse;
                    quanelinGetEmployeesResponse = employeesResponse.Content.JConvert<QuanelinGetEmployeeResponse>();
                    if (_quanelinGetEmployeeResponseDeductions == null)
                    {
                        _quanelinGetEmployeeResponseDeductions = new QuanelinGetEmployeeResponse();
                        _quanelinGetEmployeeResponseDeductions.GetEmployeesExport = new GetEmployeesExport[0];
                    }
                    _quanelinGetEmployeeResponseDeductions.GetEmployeesExport = _quanelinGetEmployeeResponseDeductions.GetEmployeesExport.Concat(quanelinGetEmployeesResponse.GetEmployeesExport).ToArray();
                }

                // Get Employee Benefits
                ExportLayoutEmployee exportLayoutEmployeeBenefit;
                ExportSelectionVariable exportSelectionVariable;
                exportLayoutEmployeeBenefit = new ExportLayoutEmployee();
                exportLayoutEmployeeBenefit.ExportVariables = new ExportVariable[7];
                exportLayoutEmployeeBenefit.ExportCriteria = new ExportSelectionCriteria();
                // This holds a single criterion. With SelectionCondition 2, a benefit is exported
                // only if its Benefit Date falls inside the range below.
                exportLayoutEmployeeBenefit.ExportCriteria.ColExportSelectionCriteria = new ExportSelectionVariable[1];
                exportLayoutEmployeeBenefit.ExportCriteria.SelectionCondition = 2; // Criteria Cancel If False
                exportLayoutEmployeeBenefit.ExportVariables[0] = new ExportVariable(310, 0); // Pay Ref
                exportLayoutEmployeeBenefit.ExportVariables[1] = new ExportVariable(3310, 0); // Benefit Date
                exportSelectionVariable = new ExportSelectionVariable();
                // The benefit range is written day-month-year, and the history range below is
                // written year-month-day. Each format is the one its own field is sent with. For
                // example, with _pmTaxYear of 2020 the range is "06-04-2019" to "05-04-2020".
                exportSelectionVariable.LowerLimit = "06-04-" + (_pmTaxYear - 1);
                exportSelectionVariable.UpperLimit = "05-04-" + _pmTaxYear;
                exportSelectionVariable.SelectionLimit = 2; // Selection Range
                exportSelectionVariable.VariableNumber = 3310;
                exportLayoutEmployeeBenefit.ExportCriteria.ColExportSelectionCriteria[0] = exportSelectionVariable;
                exportLayoutEmployeeBenefit.ExportVariables[2] = new ExportVariable(3410, 0); // Benefit Type
                exportLayoutEmployeeBenefit.ExportVariables[3] = new ExportVariable(3440, 0); // Renew
                exportLayoutEmployeeBenefit.ExportVariables[4] = new ExportVariable(3350, 0); // Gross List Price
                exportLayoutEmployeeBenefit.ExportVariables[5] = new ExportVariable(3381, 0); // Capital Contribution
                exportLayoutEmployeeBenefit.ExportVariables[6] = new ExportVariable(3343, 0); // Accountant Reported
                exportLayoutEmployeeBenefit.BaseFileType = 4; // Employee Benefits
                exportLayoutEmployeeBenefit.IncludeArchived = false;
                exportLayoutEmployeeBenefit.IncludeLeaver = true;
                exportLayoutEmployeeBenefit.IncludeLive = true;
                exportLayoutEmployeeBenefit.SalaryFigure = 1; // Current Salary

                foreach (List<GetEmployee> getEmployees in employeeBatches)
                {
                    QuanelinGetEmployeeRequest quanelinGetEmployeesRequest;
                    quanelinGetEmployeesRequest = new QuanelinGetEmployeeRequest(exportLayoutEmployeeBenefit, getEmployees.ToArray(), nPayrollNumber);
                    string employeesRequestJson;
                    employeesRequestJson = quanelinGetEmployeesRequest.ToQuanelinJsonString();
                    var employeesResponse = iPayHttpClient.PostResponse(Client.EmployeeEndpoint, employeesRequestJson);
                    QuanelinGetEmployeeResponse quanelinGetEmployeesResponse;
                    quanelinGetEmployeesResponse = employeesResponse.Content.JConvert<QuanelinGetEmployeeResponse>();
                    if (_quanelinGetEmployeeResponseBenefits == null)
                    {
                        _quanelinGetEmployeeResponseBenefits = new QuanelinGetEmployeeResponse();
                        _quanelinGetEmployeeResponseBenefits.GetEmployeesExport = new GetEmployeesExport[0];
                    }
                    _quanelinGetEmployeeResponseBenefits.GetEmployeesExport = _quanelinGetEmployeeResponseBenefits.GetEmployeesExport.Concat(quanelinGetEmployeesResponse.GetEmployeesExport).ToArray();
                }

                // Get Employee P11 Histories
                ExportLayoutEmployee exportLayoutEmployeeP11History;
                exportLayoutEmployeeP11History = new ExportLayoutEmployee();
                // The loop below depends on these seven variables, in this order. Adding, removing
                // or reordering one changes the stride and the Pay Date slot it reads.
                exportLayoutEmployeeP11History.ExportVariables = new ExportVariable[7];
                exportLayoutEmployeeP11History.ExportCriteria = new ExportSelectionCriteria();
                // This covers the tax year ending in _pmTaxYear, from 6 April of the year before
                // to 5 April. For example, 2020 gives "2019-04-06" to "2020-04-05".
                exportLayoutEmployeeP11History.ExportCriteria.PayHistoryStartDate = (_pmTaxYear - 1) + "-04-06";
                exportLayoutEmployeeP11History.ExportCriteria.PayHistoryEndDate = _pmTaxYear + "-04-05";
                exportLayoutEmployeeP11History.ExportVariables[0] = new ExportVariable(310, 0); // Pay Ref
                exportLayoutEmployeeP11History.ExportVariables[1] = new ExportVariable(4520, 0); // Pay Date
                exportLayoutEmployeeP11History.ExportVariables[2] = new ExportVariable(4780, 0); // Pay Frequency
                exportLayoutEmployeeP11History.ExportVariables[3] = new ExportVariable(4530, 0); // Pay Week No
                exportLayoutEmployeeP11History.ExportVariables[4] = new ExportVariable(5440, 0); // Payroll No
                exportLayoutEmployeeP11History.ExportVariables[5] = new ExportVariable(4521, 0); // Pay Period No
                exportLayoutEmployeeP11History.ExportVariables[6] = new ExportVariable(4522, 0); // Pay Part No
                exportLayoutEmployeeP11History.BaseFileType = 3; // Employee P11 Histories
                exportLayoutEmployeeP11History.IncludeArchived = false;
                exportLayoutEmployeeP11History.IncludeLeaver = true;
                exportLayoutEmployeeP11History.IncludeLive = true;
                exportLayoutEmployeeP11History.SalaryFigure = 1; // Current Salary

                foreach (List<GetEmployee> getEmployees in employeeBatches)
                {
                    QuanelinGetEmployeeRequest quanelinGetEmployeesRequest;
                    quanelinGetEmployeesRequest = new QuanelinGetEmployeeRequest(exportLayoutEmployeeP11History, getEmployees.ToArray(), nPayrollNumber);
                    string employeesRequestJson;
                    employeesRequestJson = quanelinGetEmployeesRequest.ToQuanelinJsonString();
                    var employeesResponse = iPayHttpClient.PostResponse(Client.EmployeeEndpoint, employeesRequestJson);
                    QuanelinGetEmployeeResponse quanelinGetEmployeesResponse;
                    quanelinGetEmployeesResponse = employeesResponse.Content.JConvert<QuanelinGetEmployeeResponse>();
                    if (_quanelinGetEmployeeResponseP11Histories == null)
                    {
                        _quanelinGetEmployeeResponseP11Histories = new QuanelinGetEmployeeResponse();
                        _quanelinGetEmployeeResponseP11Histories.GetEmployeesExport = new GetEmployeesExport[0];
                    }
                    _quanelinGetEmployeeResponseP11Histories.GetEmployeesExport = _quanelinGetEmployeeResponseP11Histories.GetEmployeesExport.Concat(quanelinGetEmployeesResponse.GetEmployeesExport).ToArray();
                }

                // MaxValue is the sentinel for "no pay date found". Periods are generated only
                // when at least one history row lowered it.
                DateTime dtOldestDate = DateTime.MaxValue;
                foreach (GetEmployeesExport getEmployeesExport in (_quanelinGetEmployeeResponseP11Histories == null ? new GetEmployeesExport[0] : _quanelinGetEmployeeResponseP11Histories.GetEmployeesExport))
                {
                    // Each history export returns seven values per history row, in the order the
                    // P11 layout lists them. So slot j + 1 is the Pay Date of row i. For example,
                    // 21 values give three rows, with pay dates at slots 1, 8 and 15. A count that
                    // is not a multiple of seven drops the trailing values, because integer
                    // division rounds down.
                    for (int i = 0; i < getEmployeesExport.ExportVariableValues.Length / 7; i++)
                    {
                        int j = i * 7;
                        var payDate = getEmployeesExport.ExportVariableValues[j + 1].Value.ToDateTime();
                        if (payDate < dtOldestDate)
                        {
                            dtOldestDate = payDate;
                        }
                    }
                }
                // If the history is empty, no periods are generated and the payroll keeps whatever
                // periods it already had.
                if (dtOldestDate != DateTime.MaxValue)
                {
                    // Periods start from the earliest pay date seen across all employees in this
                    // frequency, not from the start of the tax year.
                    commonPayroll.GeneratePeriods(dtOldestDate, CommonPayroll.PayDateRecurrance.SameDate, DayOfWeek.Monday, DayOfWeek.Friday);
                }
            }
            catch (Exception exception)
            {
                // The audit text says "payroll number" but logs commonPayroll.Company.Id, not
                // nPayrollNumber.
                _commonAudit.Add(string.Format("Exception getting employees from Quanelin payroll number {0}. Exception message: {1}", commonPayroll.Company.Id, exception.GetAllExceptionMessages()), APIAuditLevel.Error);
                // All five results are set to null together, so later steps find either a full set
                // or nothing.
                _quanelinGetEmployeeResponseEmployees = null;
                _quanelinGetEmployeeResponseComponents = null;
                _quanelinGetEmployeeResponseDeductions = null;
                _quanelinGetEmployeeResponseBenefits = null;
                _quanelinGetEmployeeResponseP11Histories = null;
            }
        }
    }
}
