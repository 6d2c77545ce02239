/*
 * Copies values from per-employee export records onto the common employee model: post-2022
 * properties, starter declarations, pension contributions, notes and benefits. Each method reads
 * values at fixed positions in ExportVariableValues, so these positions and the layout of the
 * export must agree. AddYtdNiTableVariables fills a block of an export variable array, seven
 * entries per NI letter. GetEmployeeNotes and GetEmployeeBenefits find the employee's record by
 * matching EmployeeNumber against EmployeeNo in responses already held by the service, then add to
 * collections on the employee. A pensioner starter declaration also forces the NI letter to X.
 */
using BRAROZO.Payroll.Migration.CommonAPI;
using BRAROZO.Payroll.Migration.CommonAPI.Base;
using BRAROZO.Payroll.Migration.CommonAPI.Extensions;
using BRAROZO.Payroll.Migration.CommonAPI.Payroll;
using BRAROZO.Payroll.Migration.CommonAPI.PayrollShared;
using BRAROZO.Payroll.Migration.Products.Quanelin.Extensions;
using BRAROZO.Payroll.Migration.Products.Quanelin.Objects;
using System;

namespace BRAROZO.Payroll.Migration.Products.Quanelin.Services
{
  public partial class SourceService
  {
    /// <summary>
    /// Letter i fills slots 88+i*7+1 through 88+i*7+7, so i=0 fills 89..95 and i=1 fills 96..102;
    /// slot 88 is not written here. The array needs at least 89 + 7 * _niLetters.Length entries, or
    /// an IndexOutOfRangeException is thrown.
    /// </summary>
    private void AddYtdNiTableVariables(ExportVariable[] arrExportVariable)
    {

      for (int i = 0; i < _niLetters.Length; i++)
      {
        char niLetter = _niLetters[i];

        // The second argument is the letter's character code, so 'A' is passed as 65.
        arrExportVariable[88 + (i * 7) + 1] = new ExportVariable(6140, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 2] = new ExportVariable(6256, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 3] = new ExportVariable(6250, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 4] = new ExportVariable(6150, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 5] = new ExportVariable(6120, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 6] = new ExportVariable(6110, Convert.ToInt32(niLetter));
        arrExportVariable[88 + (i * 7) + 7] = new ExportVariable(6130, Convert.ToInt32(niLetter));
      }
    }

    private void PopulateAdditonalProperties(CommonPayroll commonPayroll, GetEmployeesExport getEmployeesExport, CommonEmployee commonEmployee)
    {
      // For databases older than 2022 these fields are not read, and the employee keeps whatever
      // values it already had.
      if (commonPayroll.Company.DatabaseYearVersion >= 2022)
      {
        PopulatePropertiesfor2022Onwards(getEmployeesExport, commonEmployee);
      }
    }

    private void PopulatePropertiesfor2022Onwards(GetEmployeesExport getEmployeesExport, CommonEmployee commonEmployee)
    {
      commonEmployee.FirstCivilianEmploymentDate = getEmployeesExport.ExportVariableValues[49].Value.ToDateTime();
      commonEmployee.IsWorkingInFreeport = getEmployeesExport.ExportVariableValues[50].Value.ToBool(false);
      // The veteran flag comes only from the date: any date after DateTime.MinValue sets it, and a
      // date equal to MinValue leaves it false.
      commonEmployee.IsVeteran = commonEmployee.FirstCivilianEmploymentDate > DateTime.MinValue;
    }

    /// <summary>
    /// The JSA flag (slot 40), the seconded flag (41) and the pension flag (42) are checked in that
    /// order, and the first true one decides the outcome. If both 40 and 42 are true, the pension
    /// data is never read.
    /// </summary>
    private static void PopulateEmployeeStarterDeclarations(CommonEmployee commonEmployee, GetEmployeesExport getEmployeesExport)
    {
      bool jsa = getEmployeesExport.ExportVariableValues[40].Value.ToBool(false);
      bool secondedEEAign = getEmployeesExport.ExportVariableValues[41].Value.ToBool(false);
      bool pension = getEmployeesExport.ExportVariableValues[42].Value.ToBool(false);

      if (jsa)
      {
        // Statement flags 46, 47 and 48 are checked in order, and the first true one sets A, B or
        // C. If none is true, StarterDeclaration is left as it was.
        if (getEmployeesExport.ExportVariableValues[46].Value.ToBool(false))
        {
          commonEmployee.StarterDeclaration = "A";
          return;
        }

        if (getEmployeesExport.ExportVariableValues[47].Value.ToBool(false))
        {
          commonEmployee.StarterDeclaration = "B";
          return;
        }

        if (getEmployeesExport.ExportVariableValues[48].Value.ToBool(false))
        {
          commonEmployee.StarterDeclaration = "C";
          return;
        }

        return;
      }

      if (secondedEEAign)
      {
        commonEmployee.Seconded = true;
        // EEA citizenship is read only on the seconded path.
        commonEmployee.EEACitizen = getEmployeesExport.ExportVariableValues[43].Value.ToBool(false);
        return;
      }

      if (!pension)
      {
        return;
      }

      commonEmployee.PensionerPayroll = new CommonEmployeePensionerPayroll()
      {
        Amount = getEmployeesExport.ExportVariableValues[44].Value.ToDecimal(),
        Bereaved = getEmployeesExport.ExportVariableValues[45].Value.ToBool(false)
      };
      // This call must come after PensionerPayroll is assigned, because ChangePensionerNILetter
      // writes to it.
      ChangePensionerNILetter(commonEmployee);
    }

    /// <summary>
    /// When the letter is already X, the method returns early, so ForcedNILetterChangeToX is set
    /// only when the letter actually changed.
    /// </summary>
    private static void ChangePensionerNILetter(CommonEmployee commonEmployee)
    {
      if (commonEmployee.NILetter == "X")
      {
        return;
      }

      commonEmployee.NILetter = "X";
      commonEmployee.PensionerPayroll.ForcedNILetterChangeToX = true;
    }

    /// <summary>
    /// Handles three groups of values: employee at slots 69-71, employer at 72-74 and AVC at 75-76.
    /// In each group a single-character type code decides how the amount is stored. The code match
    /// is case-sensitive but lists both cases.
    /// </summary>
    private void PopulateEmployeePensionContributions(CommonEmployee commonEmployee, GetEmployeesExport getEmployeesExport)
    {
      string epcType = getEmployeesExport.ExportVariableValues[69].Value;
      decimal epcPercentOrValue = getEmployeesExport.ExportVariableValues[70].Value.ToDecimal();

      switch (epcType)
      {
        // N, D and P are all treated as percentages, and the other field is zeroed so only one of
        // percentage or flat holds a value. For example, type "P" with 5 gives percentage 5 and
        // flat 0.
        case "N":
        case "n":
        case "D":
        case "d":
        case "P":
        case "p":
          commonEmployee.PensionContributions.EmployeeContributionIsPercentage = true;
          commonEmployee.PensionContributions.EmployeeContributionPercentageValue = epcPercentOrValue;
          commonEmployee.PensionContributions.EmployeeContributionFlatValue = 0;
          break;
        case "F":
        case "f":
          commonEmployee.PensionContributions.EmployeeContributionIsPercentage = false;
          commonEmployee.PensionContributions.EmployeeContributionPercentageValue = 0;
          commonEmployee.PensionContributions.EmployeeContributionFlatValue = epcPercentOrValue;
          break;
        // A space, S, any unlisted code and a null type all reach this branch, which clears both
        // amounts.
        case " ":
        case "S":
        case "s":
        default:
          commonEmployee.PensionContributions.EmployeeContributionIsPercentage = false;
          commonEmployee.PensionContributions.EmployeeContributionPercentageValue = 0;
          commonEmployee.PensionContributions.EmployeeContributionFlatValue = 0;
          break;
      }

      // The YTD figure is stored whatever the type code is.
      commonEmployee.PensionContributions.EmployeeContributionYTD = getEmployeesExport.ExportVariableValues[71].Value.ToDecimal();

      string erType = getEmployeesExport.ExportVariableValues[72].Value;
      decimal erPercentOrValue = getEmployeesExport.ExportVariableValues[73].Value.ToDecimal();

      switch (erType)
      {
        case "N":
        case "n":
        case "D":
        case "d":
        case "P":
        case "p":
          commonEmployee.PensionContributions.EmployerContributionIsPercentage = true;
          commonEmployee.PensionContributions.EmployerContributionPercentageValue = erPercentOrValue;
          commonEmployee.PensionContributions.EmployerContributionFlatValue = 0;
          break;
        case "F":
        case "f":
          commonEmployee.PensionContributions.EmployerContributionIsPercentage = false;
          commonEmployee.PensionContributions.EmployerContributionPercentageValue = 0;
          commonEmployee.PensionContributions.EmployerContributionFlatValue = erPercentOrValue;
          break;
        case " ":
        case "S":
        case "s":
        default:
          commonEmployee.PensionContributions.EmployerContributionIsPercentage = false;
          commonEmployee.PensionContributions.EmployerContributionPercentageValue = 0;
          commonEmployee.PensionContributions.EmployerContributionFlatValue = 0;
          break;
      }

      commonEmployee.PensionContributions.EmployerContributionYTD = getEmployeesExport.ExportVariableValues[74].Value.ToDecimal();

      string avcType = getEmployeesExport.ExportVariableValues[75].Value;
      decimal avcPercentOrValue = getEmployeesExport.ExportVariableValues[76].Value.ToDecimal();

      switch (avcType)
      {
        case "N":
        case "n":
        case "D":
        case "d":
        case "P":
        case "p":
          // AVC has a single amount field, so the percentage flag alone tells how to read it.
          commonEmployee.PensionContributions.AdditionalVoluntaryContributionIsPercentage = true;
          commonEmployee.PensionContributions.AdditionalVoluntaryContribution = avcPercentOrValue;
          break;
        case "F":
        case "f":
          commonEmployee.PensionContributions.AdditionalVoluntaryContributionIsPercentage = false;
          commonEmployee.PensionContributions.AdditionalVoluntaryContribution = avcPercentOrValue;
          break;
        case " ":
        case "S":
        case "s":
        default:
          commonEmployee.PensionContributions.AdditionalVoluntaryContributionIsPercentage = false;
          commonEmployee.PensionContributions.AdditionalVoluntaryContribution = 0;
          break;
      }
    }

    /// <summary>
    /// Any positive fund number counts as set; zero or a negative number means no fund.
    /// </summary>
    private static bool IsEmployeePensionSet(int fundNo)
    {
      return fundNo > 0;
    }

    /// <summary>
    /// Takes the first export record whose EmployeeNumber equals the employee's EmployeeNo.
    /// </summary>
    public bool GetEmployeeNotes(CommonEmployee commonEmployee)
    {
      GetEmployeesExport getEmployeesExport = null;
      foreach (var e in _quanelinGetEmployeeResponseEmployees.GetEmployeesExport)
      {
        if (e.EmployeeNumber == commonEmployee.EmployeeNo)
        {
          getEmployeesExport = e;
          break;
        }
      }

      // Slots 369 and 370 each hold one line of notes. Each line is trimmed, and a non-empty
      // result becomes its own note dated with the current local time; lines that are only
      // whitespace add nothing.
      if (getEmployeesExport.ExportVariableValues[369].Value != null)
      {
        String notesLine1 = getEmployeesExport.ExportVariableValues[369].Value;
        notesLine1 = notesLine1.Trim();
        if (notesLine1.Length > 0)
        {
          commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote() { NoteDate = DateTime.Now, NoteText = notesLine1 });
        }
      }
      if (getEmployeesExport.ExportVariableValues[370].Value != null)
      {
        String notesLine2 = getEmployeesExport.ExportVariableValues[370].Value;
        notesLine2 = notesLine2.Trim();
        if (notesLine2.Length > 0)
        {
          commonEmployee.EmployeeNotes.Add(new CommonEmployeeNote() { NoteDate = DateTime.Now, NoteText = notesLine2 });
        }
      }

      return true;
    }

    /// <summary>
    /// Benefits is replaced with a new list on every call, so a repeated call does not duplicate
    /// entries. When no matching record exists, the list stays empty and the method still returns
    /// true.
    /// </summary>
    public bool GetEmployeeBenefits(CommonEmployee commonEmployee)
    {

      GetEmployeesExport getEmployeesExport = null;
      foreach (var e in _quanelinGetEmployeeResponseBenefits.GetEmployeesExport)
      {
        if (e.EmployeeNumber == commonEmployee.EmployeeNo)
        {
          getEmployeesExport = e;
          break;
        }
      }

      commonEmployee.Benefits = new CommonDataList<CommonEmployeeBenefit, CommonEmployee>(commonEmployee);

      // Each benefit takes seven consecutive slots, and any leftover slots are ignored: 23 values
      // give 3 benefits, and the last 2 slots are unused. Offsets 0 and 1 of each group are not
      // read.
      for (int iBen = 0; getEmployeesExport != null && iBen < getEmployeesExport.ExportVariableValues.Length / 7; iBen++)
      {
        int i = iBen * 7;

        int l1Code = getEmployeesExport.ExportVariableValues[i + 4].Value.ToInt(0);
        BenefitDeclarationType declType = BenefitDeclarationType.P11D;
        // Code 24 or 25 marks a PAYE benefit. Any other code marks a P11D benefit, including 0,
        // which the code uses when the value does not parse.
        if ((l1Code == 24) || (l1Code == 25))
        {
          declType = BenefitDeclarationType.Paye;
        }

        CommonEmployeeBenefit commonEmployeeBenefit = new CommonEmployeeBenefit()
        {
          Value = getEmployeesExport.ExportVariableValues[i + 2].Value.ToDecimal(),
          TaxYear = _configuration.TaxYear,
          DeclarationType = declType,
          OpeningBalance = getEmployeesExport.ExportVariableValues[i + 6].Value.ToDecimal()
        };

        // The raw strings at offsets 3 and 5 are passed on unconverted to fill in the remaining
        // benefit details.
        SetCommonEmployeeBenefitDetails(commonEmployeeBenefit, getEmployeesExport.ExportVariableValues[i + 3].Value, getEmployeesExport.ExportVariableValues[i + 5].Value);

        commonEmployee.Benefits.Add(commonEmployeeBenefit);
      }

      return true;
    }
  }
}
