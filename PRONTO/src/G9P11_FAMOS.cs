using System;

namespace PRONTO
{
    /// <summary>
    /// Decodes the 32-byte memory of a part: model and pin settings in bytes 0 and 1, then four
    /// outputs of four bytes each from byte 2 on. There is one object, Instance.
    /// </summary>
    public class G9P11_FAMOS
    {
        /// <summary>
        /// Output divider for each 4-bit ODIV code, the same dividers as the frequency calculator's.
        /// </summary>
        private static readonly UInt32[] ODIVTable = { 4, 5, 6, 7, 8, 10, 12, 14, 16, 20, 24, 28, 32, 40, 48, 56 };

        public static G9P11_FAMOS Instance { get; } = new G9P11_FAMOS();

        private PROM mPROM = new PROM(32);

        private G9P11_FAMOS()
        {
            mPROM.AddReg("Model", new BitPosition(0, 0x07, 0, 0), 3, 7, 0);
            mPROM.AddReg("VCC", new BitPosition(0, 0x08, 3, 0), 1, 1, 0);
            mPROM.AddReg("OE_Polarity", new BitPosition(0, 0x10, 4, 0), 1, 1, 0);
            mPROM.AddReg("OUT_Disable", new BitPosition(0, 0x20, 5, 0), 1, 1, 0);
            mPROM.AddReg("FstProgAsBlank", new BitPosition(0, 0x40, 6, 0), 1, 1, 0);
            mPROM.AddReg("I2C_SlvAdrs", new BitPosition(1, 0x7F, 0, 0), 7, 0x7F, 0);
            for (Byte output = 0; output < 4; output++)
            {
                Byte address = (Byte)(2 + 4 * output);
                mPROM.AddReg("NFRAC" + output, new BitPosition[] {
                    new BitPosition(address, 0xFF, 0, 0),
                    new BitPosition((Byte)(address + 1), 0xFF, 0, 8),
                    new BitPosition((Byte)(address + 2), 0x03, 0, 16) }, 18, 0x3FFFF, 0);
                mPROM.AddReg("NINT" + output, new BitPosition((Byte)(address + 2), 0xFC, 2, 0), 6, 0x3F, 0);
                mPROM.AddReg("ODIV" + output, new BitPosition((Byte)(address + 3), 0x0F, 0, 0), 4, 0x0F, 0);
            }
            return;
        }

        public Boolean Memory2RegValue(Byte[] Memory)
        {
            return mPROM.Memory2RegValue(Memory);
        }

        /// <summary>
        /// Reference frequency in MHz that the output frequencies are worked out from.
        /// </summary>
        public double ReferenceFrequency { get; set; }

        public Model GetDUTModel()
        {
            return (Model)mPROM.REGs["Model"].Value;
        }

        public VCC GetVCC
        {
            get { return (VCC)mPROM.REGs["VCC"].Value; }
        }

        public OE_Polarity GetOE_Polarity
        {
            get { return (OE_Polarity)mPROM.REGs["OE_Polarity"].Value; }
        }

        public OUT_Disable GetOUT_Disable
        {
            get { return (OUT_Disable)mPROM.REGs["OUT_Disable"].Value; }
        }

        public UInt32 GetI2C_SlvAdrs
        {
            get { return mPROM.REGs["I2C_SlvAdrs"].Value; }
        }

        /// <summary>
        /// The four output frequencies, each Ref x N / ODIV with N = NINT + NFRAC / 2^18.
        /// </summary>
        public double[] GetOutputFrequency()
        {
            double[] frequency = new double[4];
            for (int output = 0; output < 4; output++)
            {
                G9P11FrequencyCalculator calculator = new G9P11FrequencyCalculator();
                calculator.ReferenceFrequency = ReferenceFrequency;
                calculator.ODIV = ODIVTable[mPROM.REGs["ODIV" + output].Value];
                calculator.N = mPROM.REGs["NINT" + output].Value + mPROM.REGs["NFRAC" + output].Value / Math.Pow(2, 18);
                calculator.CalcOutputFrequency();
                frequency[output] = calculator.OutputFrequency;
            }
            return frequency;
        }

        public Boolean isFstProgrammedAsBlank()
        {
            return mPROM.REGs["FstProgAsBlank"].Value == 1;
        }
    }
}
