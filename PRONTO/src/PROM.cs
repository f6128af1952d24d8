/*
 * Keeps a byte image of a PROM together with a set of named registers, each mapped to bit
 * positions within that image. The AddReg overloads choose the register's rule: one expected
 * value, a list of allowed values, or a min–max range. Memory2RegValue loads bytes into the image
 * and decodes every register from them. GetMem rebuilds the bytes from the registers' current
 * values. ErrorWarning checks each register against its rule.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace PRONTO
{
    internal class PROM
    {
        /// <summary>
        /// Its size is fixed by the constructor. GetMem clears and rewrites it, and Memory2RegValue
        /// overwrites it with the caller's bytes.
        /// </summary>
        private Byte[] Memory;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each AddReg call needs a name that has not
        /// been used yet.
        /// </summary>
        public Dictionary<String, REG> REGs = new Dictionary<String, REG>();

        public PROM(UInt32 MemoryByteSize)
        {
            REGs.Clear();
            Memory = new Byte[MemoryByteSize];
            return;
        }

        public Boolean AddReg(String Name, BitPosition BitPosition, UInt32 NumBits, UInt32 ValueInProduction)
        {
            // Only the address is checked. With a 16-byte image, address 15 is accepted, while
            // address 16 returns false and adds nothing.
            if(Memory.Length > BitPosition.Address)
            {
                // The rule value becomes the next value, but the current value starts at zero. The
                // register is therefore out of rule until a matching value is decoded, unless the
                // rule value itself is zero.
                REGs.Add(Name, new SingleREG(new BitPosition[] { BitPosition }, NumBits, ValueInProduction));
                return true;
            }
            else
            {
                return false;
            }
        }

        public Boolean AddReg(String Name, BitPosition BitPosition, UInt32 NumBits, UInt32[] ValueInProduction)
        {
            if (Memory.Length > BitPosition.Address)
            {
                // An empty array makes the ListREG constructor throw, because it takes the array's
                // minimum as the next value.
                REGs.Add(Name, new ListREG(new BitPosition[] { BitPosition }, NumBits, ValueInProduction));
                return true;
            }
            else
            {
                return false;
            }
        }

        public Boolean AddReg(String Name, BitPosition BitPosition, UInt32  NumBits, UInt32 MaxValueInProduction, UInt32 MinValueInProduction)
        {
            if (Memory.Length > BitPosition.Address)
            {
                // Max comes before Min in the arguments. BitWidthCheck throws when the minimum
                // needs more than NumBits bits.
                REGs.Add(Name, new RangeREG(new BitPosition[] { BitPosition }, NumBits, MaxValueInProduction, MinValueInProduction));
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Every address is checked before anything is added, so one bad position rejects the whole
        /// register. The decoded pieces are summed: for example, mask 0x0F with left shift 4
        /// supplies bits 4–7.
        /// </summary>
        public Boolean AddReg(String Name, BitPosition[] BitPositions, UInt32 NumBits, UInt32 MaxValueInProduction, UInt32 MinValueInProduction)
        {
            foreach(BitPosition bp in BitPositions)
            {
                if (bp.Address >= Memory.Length) return false;
            }
            REGs.Add(Name, new RangeREG(BitPositions, NumBits, MaxValueInProduction, MinValueInProduction));
            return true;
        }

        /// <summary>
        /// Each read builds a new ErrorWarning. Registers at level Error add errors, and any other
        /// level adds warnings. A non-empty OperationMode is reported as the condition.
        /// </summary>
        public ErrorWarning ErrorWarning
        {
            get
            {
                ErrorWarning EW = new ErrorWarning();
                foreach(var kv in REGs)
                {
                    if(kv.Value.IsOutOfRule())
                    {
                        if(kv.Value.RuleLevel == RuleLevel.Error)
                        {
                            if(kv.Value.OperationMode == "")
                            {
                                EW.AddErrorMessage(String.Format("Error: Register {0} is set as {1}", kv.Key, kv.Value.Value));
                            }
                            else
                            {
                                EW.AddErrorMessage(String.Format("Error: Condition = {0}, Register {1} is set as {2}", kv.Value.OperationMode, kv.Key, kv.Value.Value));
                            }
                        }
                        else
                        {
                            if(kv.Value.OperationMode == "")
                            {
                                EW.AddWarningMessage(String.Format("Warning: Register {0} is set as {1}", kv.Key, kv.Value.Value));
                            }
                            else
                            {
                                EW.AddWarningMessage(String.Format("Warning: Condition = {0}, Register {1} is set as {2}", kv.Value.OperationMode, kv.Key, kv.Value.Value));
                            }
                        }
                    }
                }

                return EW;
            }
        }

        public Boolean Memory2RegValue(Byte[] Memory)
        {
            try
            {
                // If the source is longer than the image, or a decoded value fails BitWidthCheck,
                // the exception becomes false. By then the image and some registers may already be
                // updated. A shorter source leaves the tail of the image unchanged.
                Memory.CopyTo(this.Memory, 0);
                foreach (var kv in REGs)
                {
                    kv.Value.Memory2RegValue(this.Memory);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public Byte[] GetMem()
        {
            // Clearing first zeroes the bits that no register owns. Each register clears only its
            // own masked bits before writing.
            Array.Clear(Memory, 0, Memory.Length);
            foreach (var kv in REGs)
            {
                kv.Value.RegValue2Memory(ref Memory);
            }
            // Returns a copy, so callers cannot change the internal image through it.
            return (byte[])Memory.Clone();
        }

        [Conditional("DEBUG")]
        public void debugMem()
        {
            // Refreshes the image from the registers before it is read.
            GetMem();
            for (int i = 0; i < Memory.Length; i++)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendFormat("0x{0:X02}: {1:X02}", i, Memory[i]);
            }
            return;
        }

        [Conditional("DEBUG")]
        public void debugReg()
        {
            foreach (var kv in REGs)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendFormat("{0}: {1}", kv.Key, kv.Value.Value);
            }
            return;
        }
    }
}
