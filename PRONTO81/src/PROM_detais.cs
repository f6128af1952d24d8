/*
 * Describes registers as groups of bit fields spread across a byte array. Each BitPosition names a
 * byte, a mask and two shifts. REG combines its positions to decode a value from memory or encode
 * it back, and holds both a current value and a next value. The subclasses SingleREG, ListREG and
 * RangeREG each supply the rule check. Values are width-checked against NumBits wherever they are
 * set, except in ApplyNextValue2CurrentValue, whose source was already checked in SetNextValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRONTO81
{
    /// <summary>
    /// Read-only after construction. The mask selects bits within the byte, BitRightShift moves
    /// them down to bit 0, and BitLeftShift places them within the register value.
    /// </summary>
    class BitPosition
    {
        /// <summary>
        /// address starts at 0
        /// </summary>
        public byte Address
        {
            get;
            private set;
        }

        public byte BitAndMask
        {
            get;
            private set;
        }

        public uint BitRightShift
        {
            get;
            private set;
        }

        public uint BitLeftShift
        {
            get;
            private set;
        }

        public BitPosition(byte Address, byte BitAndMask, uint BitRightShift, uint BitLeftShift)
        {
            this.Address = Address;
            this.BitAndMask = BitAndMask;
            this.BitRightShift = BitRightShift;
            this.BitLeftShift = BitLeftShift;
        }
    }

    abstract class REG
    {
        private BitPosition[] BitPositions;

        private uint _regValue;
        public uint NumBits
        {
            get;
            private set;
        }

        /// <summary>
        /// Example: NumBits 3 allows 0 to 7, and 8 throws. With NumBits 32, 2^32 exceeds every
        /// uint, so no value throws.
        /// </summary>
        internal void BitWidthCheck(uint value)
        {
            if (NumBits == 0) throw new Exception("BitWidth is set as zero.");

            if (NumBits == 1)
            {
                if (value > 1) throw new Exception("Value exceeds register bit width");
            }
            else
            {
                if (value >= (ulong)Math.Pow(2.0, NumBits)) throw new Exception("Value exceeds register bit width");
            }
        }

        public uint Value
        {
            get
            { return _regValue; }
            set
            {
                BitWidthCheck(value);
                _regValue = value;
            }
        }

        protected uint _NextValue;
        public void SetNextValue(uint Value)
        {
            BitWidthCheck(Value);
            _NextValue = Value;
        }

        public string OperationMode;
        public void SetNextValueMode(uint Value, string OperationMode)
        {
            SetNextValue(Value);
            this.OperationMode = OperationMode;
        }

        public void ApplyNextValue2CurrentValue()
        {
            _regValue = _NextValue;
        }

        public abstract bool IsOutOfRule();

        public REG(BitPosition[] BitPositions, uint NumBits)
        {
            this.BitPositions = BitPositions;
            this.NumBits = NumBits;
            OperationMode = "";
            RuleLevel = RuleLevel.Error;
        }


        public bool Memory2RegValue(byte[] Memory)
        {
            uint result = 0;
            foreach (var BitPosition in BitPositions)
            {
                // An out-of-range address returns false before Value is assigned, so the old value
                // stays.
                if (Memory.Length <= BitPosition.Address)
                {
                    return false;
                }

                // Fields add into result, which equals OR when fields don't overlap. Example: byte
                // 0xA5 with mask 0xF0, right shift 4 and left shift 0 gives 0xA. A second field on
                // byte 0x02 with mask 0x03, right shift 0 and left shift 4 adds 0x20, so the
                // result is 0x2A.
                result += (uint)(((Memory[BitPosition.Address] & BitPosition.BitAndMask) >> (int)BitPosition.BitRightShift) << (int)BitPosition.BitLeftShift);
            }

            Value = result;

            return true;
        }

        public bool RegValue2Memory(ref byte[] Memory)
        {
            foreach (var BitPosition in BitPositions)
            {
                // A bad address returns false, but earlier positions have already been written.
                if (Memory.Length <= BitPosition.Address)
                {
                    return false;
                }

                // Reverses the decode: shift the value down by BitLeftShift, up by BitRightShift,
                // then mask. Example: 0x2A with mask 0xF0, right 4 and left 0 gives 0xA0; with
                // mask 0x03, right 0 and left 4 it gives 0x02. The current value is written, not
                // the next one.
                var Movebit = (byte)((_regValue >> (int)BitPosition.BitLeftShift << (int)BitPosition.BitRightShift)
                                & BitPosition.BitAndMask);

                var NotMask = ~BitPosition.BitAndMask;
                Memory[BitPosition.Address] = (byte)(Memory[BitPosition.Address] & (byte)NotMask);
                // The masked bits are now zero, so adding equals setting them.
                Memory[BitPosition.Address] += Movebit;
            }


            return true;
        }

        public RuleLevel RuleLevel
        {
            get;
            set;
        }
    }

    class SingleREG : REG
    {
        public override bool IsOutOfRule()
        {
            // The rule is equality with the next value, given at construction or by SetNextValue.
            return Value != _NextValue;
        }

        public SingleREG(BitPosition[] BitPositions, uint NumBits, uint RuleValue)
            : base(BitPositions, NumBits)
        {
            SetNextValue(RuleValue);
        }
    }

    class ListREG : REG
    {
        List<uint> RuleValue = new List<uint>();

        public override bool IsOutOfRule()
        {
            return !RuleValue.Contains(Value);
        }

        public ListREG(BitPosition[] BitPositions, uint NumBits, uint[] RuleValue)
            : base(BitPositions, NumBits)
        {
            this.RuleValue.Clear();
            this.RuleValue.AddRange(RuleValue);
            // Min is taken over the constructor argument and throws on an empty array. A later
            // SetRuleValue call does not change this next value.
            SetNextValue(RuleValue.Min());
        }

        public void SetRuleValue(uint[] ValueList)
        {
            RuleValue.Clear();
            RuleValue.AddRange(ValueList);
        }
    }

    class RangeREG : REG
    {
        private uint MaxRuleValue = uint.MaxValue;
        private uint MinRuleValue;
        public override bool IsOutOfRule()
        {
            // Both bounds are inclusive; if Min exceeds Max, every value is out of rule.
            return (MinRuleValue > Value) || (Value > MaxRuleValue);
        }

        public RangeREG(BitPosition[] BitPositions, uint NumBits, uint MaxRuleValue, uint MinRuleValue)
            : base(BitPositions, NumBits)
        {
            this.MaxRuleValue = MaxRuleValue;
            this.MinRuleValue = MinRuleValue;
            // The arguments come Max first, then Min, and the next value starts at the lower
            // bound.
            SetNextValue(MinRuleValue);
        }

        public void SetRuleValue(uint MaxRuleValue, uint MinRuleValue)
        {
            this.MaxRuleValue = MaxRuleValue;
            this.MinRuleValue = MinRuleValue;
        }
    }

}
