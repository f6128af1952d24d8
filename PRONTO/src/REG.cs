using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRONTO
{
    /// <summary>
    /// One named field. The current value is what memory holds or was given, and the next value
    /// serves as the reference for the rule check or a staged value.
    /// </summary>
    internal abstract class REG
    {
        /// <summary>
        /// It saves the location of a bit string in memory.
        /// It also saves the opration to convert the string into a value.
        /// It also works in inverse operation.
        /// </summary>
        private BitPosition[] BitPositions;
        /// <summary>
        /// This is the actual value of this register.
        /// </summary>
        private UInt32 _regValue;
        /// <summary>
        /// This value will replace the actual value of this register after you finish comparison.
        /// </summary>
        protected UInt32 _NextValue;
        /// <summary>
        /// If you have special condition to tell caller to do additional operation 
        /// (because of a product or a special mode request), you can change it.
        /// The default value is an empty string.
        /// </summary>
        public String OperationMode;
        /// <summary>
        /// Number of bits in the register.
        /// </summary>
        public UInt32 NumBits { get; private set; }
        /// <summary>
        /// Check if the value we want to set is too large. If the value is allowed, it will return without error.
        /// </summary>
        internal void BitWidthCheck(UInt32 value)
        {
            // Zero width is rejected. Otherwise the value must be below 2^NumBits, so a width of 3
            // accepts 0 to 7 and a width of 32 accepts every value.
            if (NumBits == 0)
            {
                throw new Exception("BitWidth is set as zero.");
            }
            else if (NumBits == 1)
            {
                if (value > 1)
                {
                    throw new Exception("Value exceeds register bit width");
                }
            }
            else
            {
                if (value >= (UInt64)Math.Pow(2, NumBits))
                {
                    throw new Exception("Value exceeds register bit width");
                }
            }
        }
        /// <summary>
        /// It can only set the value without making any comparison.
        /// </summary>
        public UInt32 Value
        {
            get { return _regValue; }
            set 
            {
                // Only the width is checked here. Rule violations are reported later through
                // IsOutOfRule.
                BitWidthCheck(value);
                _regValue = value;
            }
        }

        public void SetNextValue(UInt32 Value)
        {
            BitWidthCheck(Value);
            this._NextValue = Value;
            return;
        }

        public void SetNextValueMode(UInt32 Value, String OperationMode)
        {
            SetNextValue(Value);
            this.OperationMode = OperationMode;
            return;
        }

        /// <summary>
        /// The staged value is copied without a width check, relying on SetNextValue having checked
        /// it.
        /// </summary>
        public void ApplyNextValue2CurrentValue()
        {
            _regValue = _NextValue;
        }

        /// <summary>
        /// This is the constructor of the class REG.
        /// </summary>
        public REG(BitPosition[] BitPositions, UInt32 NumBits)
        {
            this.BitPositions = BitPositions;
            this.NumBits = NumBits;
            this.OperationMode = "";
            this.RuleLevel = RuleLevel.Error;
            return;
        }
        /// <summary>
        /// It converts the PROM memory layout into the register value.
        /// </summary>
        public Boolean Memory2RegValue(Byte[] Memory)
        {
            // Each byte slice adds its shifted bits. The slices are expected not to overlap, so
            // the sum equals a bitwise OR.
            UInt32 RegValue = 0;
            foreach (var bitPos in this.BitPositions)
            {
                if(Memory.Length <= bitPos.Address) return false;
                RegValue = RegValue + ((UInt32)(Memory[bitPos.Address] & bitPos.BitAndMask) >> (Int32)bitPos.BitRightShift << (Int32)bitPos.BitLeftShift);
            }
            // Setting through Value means an image whose bits exceed NumBits throws.
            this.Value = RegValue;
            return true;
        }
        /// <summary>
        /// It converts the Value in the register into the PROM memory layout.
        /// </summary>
        public Boolean RegValue2Memory(ref Byte[] Memory)
        {
            foreach (var bitPos in BitPositions)
            {
                if (Memory.Length <= bitPos.Address) return false;
                Byte TargetBits = (Byte)(((this._regValue >> (Int32)bitPos.BitLeftShift) << (Int32)bitPos.BitRightShift) & bitPos.BitAndMask);
                // The complement's low byte clears the target bits.
                Int32 NotTargetBitAndMask = ~bitPos.BitAndMask;
                Memory[bitPos.Address] &= (Byte)NotTargetBitAndMask;
                // Adding rather than OR-ing relies on the target bits having been cleared above.
                Memory[bitPos.Address] += TargetBits;
            }
            return true;
        }
        /// <summary>
        /// Return a true value if the value is out of rule.
        /// </summary>
        public abstract Boolean IsOutOfRule();

        public RuleLevel RuleLevel { get; set; }
    }
    /// <summary>
    /// SingleREG allows only a single rule value.
    /// Any value is not equal to the rule value is shown as error.
    /// </summary>
    internal class SingleREG : REG
    {
        /// <summary>
        /// Return true if the value is not equal to the rule value.
        /// </summary>
        public override bool IsOutOfRule()
        {
            // The rule value is kept in _NextValue, so calling SetNextValue on this register
            // changes the rule itself.
            return !(Value == _NextValue);
        }

        public SingleREG(BitPosition[] BitPositions, UInt32 NumBits, UInt32 RuleValue)
            :base(BitPositions, NumBits)
        {
            this.SetNextValue(RuleValue);
        }
    }
    /// <summary>
    /// ListREG allows a list of values for a register.
    /// It is shown as error if the value is not in the list.
    /// </summary>
    internal class ListREG : REG
    {
        List<UInt32> RuleValue = new List<uint>();
        /// <summary>
        /// Return true if the value is not in the list.
        /// </summary>
        public override bool IsOutOfRule()
        {
            return !RuleValue.Contains(Value);
        }

        public ListREG(BitPosition[] BitPositions, UInt32 NumBits, UInt32[] RuleValue)
            :base(BitPositions, NumBits)
        {
            this.RuleValue.Clear();
            this.RuleValue.AddRange(RuleValue);
            // Min throws on an empty list. The smallest allowed value becomes the reference next
            // value.
            this.SetNextValue(RuleValue.Min());
            return;
        }

        public void SetRuleValue(UInt32[] ValueList)
        {
            this.RuleValue.Clear();
            this.RuleValue.AddRange(ValueList);
        }
    }
    /// <summary>
    /// RangeREG allows a value should be in a range.
    /// It is a number type checker.
    /// </summary>
    internal class RangeREG : REG
    {
        UInt32 MaxRuleValue = UInt32.MaxValue;
        UInt32 MinRuleValue;

        /// <summary>
        /// It will be true value, if the value is out of a range.
        /// </summary>
        public override bool IsOutOfRule()
        {
            return ((MinRuleValue > Value) || (Value > MaxRuleValue));
        }

        public RangeREG(BitPosition[] BitPositions, UInt32 NumBits, UInt32 MaxRuleValue, UInt32 MinRuleValue)
            : base(BitPositions, NumBits)
        {
            this.MaxRuleValue = MaxRuleValue;
            this.MinRuleValue = MinRuleValue;
            // The next value starts at the minimum, which must fit the bit width or construction
            // throws.
            this.SetNextValue(MinRuleValue);
            return;
        }

        public void SetRuleValue(UInt32 MaxRuleValue, UInt32 MinRuleValue)
        {
            this.MaxRuleValue = MaxRuleValue;
            this.MinRuleValue = MinRuleValue;
        }
    }

}
