using System;
using System.Collections.Generic;

namespace PRONTO81
{
    /// <summary>
    /// The one FAMOS object: the 24-byte memory map with its registers, the settings of the part
    /// in the socket and of the request, and the calls that load, check and build the map.
    /// </summary>
    public partial class G9P21_FAMOS
    {
        public static G9P21_FAMOS Instance { get; } = new G9P21_FAMOS();

        G9P21_Settings mSettings = new G9P21_Settings();
        PROM mPROM = new PROM(24);
        G9P21_FrequencyCalculator mFreqCalc = new G9P21_FrequencyCalculator();
        bool Blank4SecondWrite;

        public ErrorWarning ErrorWarning = new ErrorWarning();

        /// <summary>
        /// Bytes 0, 2-4 and 12-15 hold the first write (the blank part); bytes 1, 5-11 and 16-23
        /// hold the second write (frequency programming). 14, 15 and 23 are unused.
        /// </summary>
        private G9P21_FAMOS()
        {
            mPROM.AddReg("PKG", new BitPosition(0, 0x0F, 0, 0), 4, 0x0F, 0);
            mPROM.AddReg("ASSY", new BitPosition(0, 0x30, 4, 0), 2, 0x03, 0);
            mPROM.AddReg("TC_OFF", new BitPosition(0, 0x40, 6, 0), 1, 1, 0);
            mPROM.AddReg("SS_EN_1", new BitPosition(0, 0x80, 7, 0), 1, 1, 0);

            mPROM.AddReg("CSEL", new BitPosition(1, 0xFF, 0, 0), 8, 0xFF, 0);

            mPROM.AddReg("iniNFRAC", new[] { new BitPosition(2, 0xFF, 0, 0), new BitPosition(3, 0xFF, 0, 8), new BitPosition(4, 0x07, 0, 16) }, 19, 0x7FFFF, 0);
            mPROM.AddReg("iniODIV", new BitPosition(4, 0x38, 3, 0), 3, 0x07, 0);
            mPROM.AddReg("SS_EN_2", new BitPosition(4, 0x40, 6, 0), 1, 1, 0);
            mPROM.AddReg("SmartStop", new BitPosition(4, 0x80, 7, 0), 1, 1, 0);

            mPROM.AddReg("NFRAC", new[] { new BitPosition(5, 0xFF, 0, 0), new BitPosition(6, 0xFF, 0, 8), new BitPosition(7, 0x07, 0, 16) }, 19, 0x7FFFF, 0);
            mPROM.AddReg("_ODIV", new BitPosition(7, 0x38, 3, 0), 3, 0x07, 0);
            mPROM.AddReg("TC_EN_2", new BitPosition(7, 0x40, 6, 0), 1, 1);
            mPROM.AddReg("XOE_ST", new BitPosition(7, 0x80, 7, 0), 1, 1, 0);

            mPROM.AddReg("NINT", new BitPosition(8, 0x0F, 0, 0), 4, 0x0F, 0);
            mPROM.AddReg("DAT0", new BitPosition(8, 0xF0, 4, 0), 4, 0x0F, 0);

            mPROM.AddReg("DA1T", new BitPosition(9, 0x7F, 0, 0), 7, 0x7F, 0);
            mPROM.AddReg("OE_XEnPUP", new BitPosition(9, 0x80, 7, 0), 1, 0);

            mPROM.AddReg("DA3T", new BitPosition(10, 0x3F, 0, 0), 6, 0x3C);
            mPROM.AddReg("ICP", new BitPosition(10, 0xC0, 6, 0), 2, 2);

            mPROM.AddReg("FDBIAS", new BitPosition(11, 0x07, 0, 0), 3, 4);
            mPROM.AddReg("CP_BLEED", new BitPosition(11, 0x38, 3, 0), 3, 5);
            mPROM.AddReg("WeakPDN", new BitPosition(11, 0x40, 6, 0), 1, 1);
            mPROM.AddReg("VCOKV", new BitPosition(11, 0x80, 7, 0), 1, 1);

            mPROM.AddReg("iniNINT", new BitPosition(12, 0x0F, 0, 0), 4, 0x0F, 0);
            mPROM.AddReg("iniDAT0", new BitPosition(12, 0x70, 4, 0), 3, 0x07, 0);
            mPROM.AddReg("ForceOE_ODIV", new BitPosition(12, 0x80, 7, 0), 1, 1, 0);

            mPROM.AddReg("iniDA1T", new BitPosition(13, 0x7F, 0, 0), 7, 0x3E);
            mPROM.AddReg("SSON", new BitPosition(13, 0x80, 7, 0), 1, 1, 0);

            mPROM.AddReg("SS", new[] { new BitPosition(16, 0xFF, 0, 0), new BitPosition(17, 0xFF, 0, 8) }, 16, 0xFFFF, 0);

            mPROM.AddReg("SS_MODE", new BitPosition(18, 0x03, 0, 0), 2, 0x03, 0);
            mPROM.AddReg("SS_RATE", new BitPosition(18, 0x0C, 2, 0), 2, 0x03, 0);
            mPROM.AddReg("SSON1", new BitPosition(18, 0x10, 4, 0), 1, 1, 0);
            mPROM.AddReg("SSON2", new BitPosition(18, 0x20, 5, 0), 1, 1, 0);
            mPROM.AddReg("OPE_TEMP", new BitPosition(18, 0xC0, 6, 0), 2, 0x03, 0);

            mPROM.AddReg("LPFC2", new BitPosition(19, 0x03, 0, 0), 2, 3);
            mPROM.AddReg("LPFC3", new BitPosition(19, 0x0C, 2, 0), 2, 3);
            mPROM.AddReg("LPFC4", new BitPosition(19, 0x30, 4, 0), 2, 0);
            mPROM.AddReg("LPFR3", new BitPosition(19, 0xC0, 6, 0), 2, 2);

            mPROM.AddReg("LPFR1", new BitPosition(20, 0x07, 0, 0), 3, new uint[] { 1, 5 });
            mPROM.AddReg("LPFR4", new BitPosition(20, 0x18, 3, 0), 2, 0);
            mPROM.AddReg("RiseFallSpeed", new BitPosition(20, 0xE0, 5, 0), 3, new uint[] { 0, 1, 2, 3, 4, 5, 6, 7 });

            mPROM.AddReg("PROG_DATE", new[] { new BitPosition(21, 0xFF, 0, 0), new BitPosition(22, 0x03, 0, 8) }, 10, 0x3FF, 0);
            mPROM.AddReg("FREQ_PROG", new BitPosition(22, 0x0C, 2, 0), 2, 0x03, 0);
        }

        /// <summary>
        /// Loads a memory image read from the part and sets the part's own side of the settings
        /// from it. For a programmed part the output frequency is rebuilt from the dividers.
        /// </summary>
        public bool Memory2RegValue(byte[] Memory)
        {
            if (!mPROM.Memory2RegValue(Memory))
            {
                return false;
            }

            mSettings.Model = DecodeDUTModel();
            mSettings.PKG = (PKG)mPROM.REGs["PKG"].Value;
            mSettings.ASSY = (ASSY)mPROM.REGs["ASSY"].Value;
            mSettings.FREQ_PROG = (FREQ_PROG)mPROM.REGs["FREQ_PROG"].Value;
            // The same rule as SpecFile's StopFunction line.
            if (mPROM.REGs["XOE_ST"].Value != 0)
            {
                mSettings.Function = Function.ST;
            }
            else if (mPROM.REGs["SmartStop"].Value == 1)
            {
                mSettings.Function = Function.OE;
            }
            else
            {
                mSettings.Function = Function.NC;
            }

            Blank4SecondWrite = mSettings.FREQ_PROG == FREQ_PROG.NOT_PROGRAMMED;
            if (!Blank4SecondWrite)
            {
                mSettings.Temperature = (Temperature)mPROM.REGs["OPE_TEMP"].Value;

                // The same M as the map builders use for the ini dividers.
                double M = (mSettings.Model == Model.SG_8018) ? 11 : 10;
                mFreqCalc.CalcReferenceFrequency(
                    mPROM.REGs["iniODIV"].Value,
                    mPROM.REGs["iniNINT"].Value,
                    mPROM.REGs["iniNFRAC"].Value,
                    M);
                mFreqCalc.CalcOutputFrequency(
                    mPROM.REGs["_ODIV"].Value,
                    mPROM.REGs["NINT"].Value,
                    mPROM.REGs["NFRAC"].Value);
                mSettings.OutputFrequency = mFreqCalc.OutputFrequency;

                if (mSettings.Model == Model.SG_9101)
                {
                    mSettings.ModulationProfile = (MODULATION_PROFILE)mPROM.REGs["SS_MODE"].Value;
                    mSettings.ModulationFrequency = (MODULATION_FREQUENCY)mPROM.REGs["SS_RATE"].Value;
                    InverseSS();
                }
            }

            return true;
        }

        public Model DecodeDUTModel()
        {
            if ((ASSY)mPROM.REGs["ASSY"].Value == ASSY.NOT_PROGRAMMED)
            {
                return Model.NO_PROGRAM;
            }
            if (mPROM.REGs["TC_OFF"].Value == 1)
            {
                return Model.SG_8018;
            }
            if (mPROM.REGs["SS_EN_1"].Value == 1)
            {
                return Model.SG_9101;
            }
            return Model.SG_8101;
        }

        public bool IsBlank4SecondWrite()
        {
            return Blank4SecondWrite;
        }

        /// <summary>
        /// The memory that a correct blank part of these settings holds.
        /// </summary>
        public byte[] GetCorrectDeviceMemory(Model model, PKG pkg, FreqTolerance tolerance, Temperature temperature, Function function, RiseFallTime riseFallTime)
        {
            mSettings.Model = model;
            mSettings.GUIModel = model;
            mSettings.PKG = pkg;
            mSettings.GUIPKG = pkg;
            mSettings.Function = function;
            mSettings.GUIFunction = function;
            mSettings.FreqTolerance = tolerance;
            mSettings.Temperature = temperature;
            mSettings.RiseFallTime = riseFallTime;
            mSettings.ASSY = ASSY.PROG_AS_BLANK;
            mSettings.FREQ_PROG = FREQ_PROG.NOT_PROGRAMMED;
            // A correct blank holds the trim as made, not the last part's.
            mPROM.REGs["iniDA1T"].SetNextValue(0x3E);

            return GetMemory2FirstWriteCore();
        }

        /// <summary>
        /// Takes the request (Model, PKG and Function go to the GUI side, so they are checked
        /// against the part's own), records the errors and builds the map for the CSEL search.
        /// </summary>
        public byte[] GetMemory4CSELSearchGUI(Model model, PKG pkg, bool IsAuthorizedRep, FreqTolerance tolerance, Temperature temperature, Function function, RiseFallTime riseFallTime, double frequency, SPREAD_TYPE spreadType, MODULATION_FREQUENCY modulationFrequency, MODULATION_PROFILE modulationProfile)
        {
            mSettings.GUIModel = model;
            mSettings.GUIPKG = pkg;
            mSettings.GUIFunction = function;
            // A blank's XOE_ST is still 0, so an OE/ST blank reads as OE: this write makes it ST.
            if (Blank4SecondWrite && mSettings.Function == Function.OE && function == Function.ST)
            {
                mSettings.Function = Function.ST;
            }
            mSettings.FreqTolerance = tolerance;
            mSettings.Temperature = temperature;
            mSettings.RiseFallTime = riseFallTime;
            mSettings.OutputFrequency = frequency;
            mSettings.SpreadType = spreadType;
            mSettings.ModulationFrequency = modulationFrequency;
            mSettings.ModulationProfile = modulationProfile;

            ErrorWarning.Clear();
            mSettings.ErrorCheck(ref ErrorWarning);
            // While an error is pending, build nothing: the map stays as the part holds it.
            if (ErrorWarning.CountError > 0)
            {
                return mPROM.GetMem();
            }

            return GetMemory4CSELSearchCore(IsAuthorizedRep);
        }

        public void SetAgency(uint Agency)
        {
            mSettings.FREQ_PROG = (FREQ_PROG)Agency;
        }

        public void RegisterCSEL(uint CSEL)
        {
            mPROM.REGs["CSEL"].SetNextValue(CSEL);
        }

        public byte[] GetMemory4SGWriterII()
        {
            return GetMemory4CSELSearchCoreWithoutFREQ_PROGChange();
        }

        public string GetProductName()
        {
            switch (mSettings.Model)
            {
                case Model.SG_8101: return GetProductName8101();
                case Model.SG_8018: return GetProductName8018();
                case Model.SG_9101: return GetProductName9101();
                default: return "";
            }
        }

        public string GetSuffix()
        {
            switch (mSettings.Model)
            {
                case Model.SG_8101: return GetSuffix8101();
                case Model.SG_8018: return GetSuffix8018();
                case Model.SG_9101: return GetSuffix9101();
                default: return "";
            }
        }

        public List<string> DumpReg()
        {
            var lines = new List<string>();
            foreach (var reg in mPROM.REGs)
            {
                lines.Add(string.Format("{0}: {1}", reg.Key, reg.Value.Value));
            }
            return lines;
        }

        /// <summary>
        /// The N offset, in 2^-19 units, for each SS step code (SS >> 2): half the modulation
        /// depth that the code encodes. A TRIANGLE step counts double.
        /// </summary>
        uint[] GetSSparamOffset(MODULATION_PROFILE profile)
        {
            uint unit = (profile == MODULATION_PROFILE.TRIANGLE) ? 32u : 16u;
            var offset = new uint[16384];
            for (uint code = 0; code < offset.Length; code++)
            {
                offset[code] = unit * code;
            }
            return offset;
        }

        /// <summary>
        /// Parses a part number of SG-8018, SG-8101 or SG-9101 into the settings.
        /// </summary>
        public bool SetProductName(string ProductName)
        {
            return mSettings.SetProductName8018(ProductName)
                || mSettings.SetProductName8101(ProductName)
                || mSettings.SetProductName9101(ProductName);
        }

        public string GetSpecFile(string SpecNo)
        {
            return SpecFile(SpecNo, mPROM.GetMem());
        }
    }
}
