/*
 * Holds a byte image of a memory and a set of named registers mapped onto its bits.
 * Memory2RegValue copies a supplied image in and lets each register decode its value. GetMem
 * rebuilds an image from the registers' current values. The ErrorWarning property checks each
 * register against its rule. The AddReg overloads choose the rule type: one required value, a list
 * of allowed values, or an inclusive range.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PRONTO81
{
    class PROM
    {
        private byte[] Memory;
        /// <summary>
        /// Keyed by register name, and Dictionary.Add throws on a duplicate name, so each AddReg
        /// call needs a new name.
        /// </summary>
        public Dictionary<string, REG> REGs = new Dictionary<string, REG>();

        public PROM(uint MemoryByteSize)
        {
            REGs.Clear();
            Memory = new byte[MemoryByteSize];
        }

        public bool AddReg(string Name, BitPosition BitPosition, uint NumBits, uint ValueInProduction)
        {
            // Only the single position's address is checked against the buffer size; if it fails,
            // nothing is added and false is returned.
            if (Memory.Length > BitPosition.Address)
            {
                REGs.Add(Name, new SingleREG(new [] { BitPosition }, NumBits, ValueInProduction));
                return true;
            }

            return false;
        }

        public bool AddReg(string Name, BitPosition BitPosition, uint NumBits, uint[] ValueInProduction)
        {
            if (Memory.Length > BitPosition.Address)
            {
                REGs.Add(Name, new ListREG(new[] { BitPosition }, NumBits, ValueInProduction));
                return true;
            }

            return false;
        }

        public bool AddReg(string Name, BitPosition BitPosition, uint NumBits, uint MaxValueInProduction, uint MinValueInProduction)
        {
            if (Memory.Length > BitPosition.Address)
            {
                REGs.Add(Name, new RangeREG(new [] { BitPosition }, NumBits, MaxValueInProduction, MinValueInProduction));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every position must lie inside the buffer before the register is added; an empty array
        /// passes this check.
        /// </summary>
        public bool AddReg(string Name, BitPosition[] BitPositions, uint NumBits, uint MaxValueInProduction, uint MinValueInProduction)
        {
            foreach (var BitPosition in BitPositions)
            {
                if (BitPosition.Address>=Memory.Length)
                {
                    return false;
                }
            }

            REGs.Add(Name, new RangeREG(BitPositions, NumBits, MaxValueInProduction, MinValueInProduction));
            return true;
        }

        public ErrorWarning ErrorWarning
        {
            get
            {
                // Built anew on each read, so the messages reflect the registers' values at that
                // moment.
                ErrorWarning ew = new ErrorWarning();

                foreach (var reg in REGs)
                {
                    if (reg.Value.IsOutOfRule())
                    {
                        // RuleLevel.Error is the default set by REG's constructor, and any other
                        // level is reported as a warning. A non-empty OperationMode, set through
                        // SetNextValueMode, adds a Condition prefix to the message.
                        if (reg.Value.RuleLevel == RuleLevel.Error)
                        {
                            if (reg.Value.OperationMode == "")
                                ew.AddErrorMessage(string.Format("Error: Register {0} is set as {1}", reg.Key, reg.Value.Value));
                            else
                                ew.AddErrorMessage(string.Format("Error: Condition = {0}, Register {1} is set as {2}", 
                                    reg.Value.OperationMode,
                                    reg.Key,
                                    reg.Value.Value));
                        }
                        else
                        {
                            if (reg.Value.OperationMode == "")
                                ew.AddWarningMessage(string.Format("Warning: Register {0} is set as {1}", reg.Key, reg.Value.Value));
                            else
                                ew.AddWarningMessage(string.Format("Warning: Condition = {0}, Register {1} is set as {2}",
                                    reg.Value.OperationMode,
                                    reg.Key,
                                    reg.Value.Value));
                        }

                        

                    }
                }

                return ew;
            }
        }

        public bool Memory2RegValue(byte[] Memory)
        {
            try
            {
                // CopyTo throws if the input is longer than the internal buffer, and the catch
                // turns that into false; a shorter input overwrites only the leading bytes. A
                // decoded value that fails a register's bit-width check also throws here, after
                // earlier registers were already updated.
                Memory.CopyTo(this.Memory, 0);
                foreach (var reg in REGs)
                {
                    reg.Value.Memory2RegValue(this.Memory);
                    // Sets each register's next value to what was just read, so a SingleREG
                    // compares equal to its own next value until SetNextValue is called again.
                    reg.Value.SetNextValue(reg.Value.Value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public byte[] GetMem()
        {
            // Cleared first, so bits that no register covers come out as zero.
            Array.Clear(Memory, 0, Memory.Length);
            foreach (var reg in REGs)
            {
                reg.Value.RegValue2Memory(ref Memory);
            }

            // A clone is returned so callers cannot alter the internal buffer. Registers that
            // share bits overwrite each other in dictionary enumeration order.
            return (byte[])Memory.Clone();
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void debugMem()
        {
            GetMem();
            for (int i = 0; i < Memory.Length; i++)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("0x{0:X02}: {1:X02}", i, Memory[i]);
            }
        }

        [System.Diagnostics.Conditional("DEBUG")]
        public void debugReg()
        {
            foreach (var reg in REGs)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("{0}: {1}", reg.Key, reg.Value.Value);
            }
        }
    }
}
