/*
 * Event data for migration progress. One type names a progress task and a step, with the task
 * defaulting to ProgressStep. The other gives a step count and works out a percentage from it.
 */
using System;

namespace BRAROZO.Payroll.Migration.CommonAPI.EventArguments
{
  public class MigrationProgressArgs : EventArgs
  {
    #region [Construction]

    public MigrationProgressArgs()
    {
      ProgTask = ProgressTask.ProgressStep;
    }

    #endregion

    #region [Properties]

    public ProgressTask ProgTask { get; set; }
    public string StepName { get; set; }

    #endregion

  }

  public class MigrationStepArgs : EventArgs
  {
    #region [Properties]


    public string StepName { get; set; }

    public int Step { get; set; }

    public int TotalSteps { get; set; }

    public int PercentComplete
    {
      get
      {
        // Integer division truncates, so step 3 of 8 gives 37. TotalSteps must be nonzero.
        return (Step * 100) / TotalSteps;
      }

    }

    public bool TextOnly { get; set; }

    #endregion

  }
}
