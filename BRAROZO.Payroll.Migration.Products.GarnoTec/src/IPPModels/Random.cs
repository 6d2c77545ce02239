/*
 * A repeatable number sequence: setting Seed restarts it, and each GetNextValueInSequence call
 * derives the next value from the last, so equal seeds always give equal sequences.
 */
#region

using System;

#endregion

namespace BRAROZO.Payroll.Migration.Products.GarnoTec.IPPModels
{
    public class Random
    {
        protected const int CONST_MAX_INT = 0x7fffffff;
        private int mintSeed = 0;
        private int mintValue = 0;
        private double mdblMultiplier = 0;

        public int Seed
        {
            get { return mintSeed; }
            set
            {
                mintSeed = value;
                mintValue = mintSeed + 1;
                mdblMultiplier = 31.45;
            }
        }

        public int GetNextValueInSequence()
        {
            double dblTemp = 0;

            dblTemp = mintValue;
            // Example with Seed 1: the value starts at 2, and 2 + (62.9 % 5000 + 1) = 65.9, which
            // Convert.ToInt32 rounds to 66.
            dblTemp = dblTemp + ((dblTemp * mdblMultiplier % 5000) + 1);
            mintValue = Convert.ToInt32(dblTemp % CONST_MAX_INT);
            return mintValue;
        }
    }
}
