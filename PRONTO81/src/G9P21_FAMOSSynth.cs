using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Windows.Forms;


namespace PRONTO81
{
    public partial class G9P21_FAMOS
    {

        // ---------------------- for Synthesizer Products  ------------------------------ //

        /// <summary>
        /// This procedure calculates PLL settings, and write parameters are set into registers
        /// </summary>
        /// 
        byte[] GetMemory2FirstWriteCore()
        {
            // Set PreSet value to each REGs
            SetModel();
            // SetPKG stages both iniDAT0 and a package default for DAT0. The DAT0 default is
            // replaced later by CalcAndSetDAT0, but iniDAT0 has to be committed first, because
            // that calculation reads its current Value as an offset.
            SetPKG();
            SetTemperature();
            SetFunction();
            SetASSY();
            SetFREQ_PROG();
            SetRiseFallTime();

            // See Table 4-29 "Gear Shifting for VCO 300-600 MHz" in G9P21 data sheet for below calculation
            mFreqCalc.ReferenceFrequency = 26;
            // M is the PLL target for the ini* registers: 11 for SG_8018, and 10 for every other
            // model.
            double M = (mSettings.Model == Model.SG_8018) ? 11 : 10; // SG-8101 and SG-9101 share same M
            // The divider registers and VCOFreq produced by this call must be read before the
            // second CalcPLLSettings call below, because that call overwrites them.
            mFreqCalc.CalcPLLSettings(M);

            // Set required register(s) based on PLL calculation results
            mPROM.REGs["iniODIV"].SetNextValue(mFreqCalc.ODIV_REG);
            mPROM.REGs["iniNINT"].SetNextValue(mFreqCalc.NINT_REG);
            mPROM.REGs["iniNFRAC"].SetNextValue(mFreqCalc.NFRAC_REG);
            // LPFR1 is chosen from the VCO frequency of this first, M-based calculation, not from
            // the target frequency.
            SetLPFR1(mFreqCalc.VCOFreq);

            SetPROG_DATE();

            // Write Data onto Map
            foreach (var reg in mPROM.REGs.Values)
            {
                // This first commit makes the ini* dividers, iniDAT0 and PROG_DATE current.
                // CalcAndSetDAT0 further down reads iniDAT0 through Value, so this loop must run
                // before it.
                reg.ApplyNextValue2CurrentValue();
            }

            // Calc for Target Output Freqency
            mFreqCalc.CalcPLLSettings(mSettings.OutputFrequency);
            mPROM.REGs["_ODIV"].SetNextValue(mFreqCalc.ODIV_REG);
            mPROM.REGs["NINT"].SetNextValue(mFreqCalc.NINT_REG);
            mPROM.REGs["NFRAC"].SetNextValue(mFreqCalc.NFRAC_REG);

            // DAT0 depends on output frequency, package and FREQ_PROG. DA1T depends on tolerance,
            // package and temperature.
            CalcAndSetDAT0();
            CalcAndSetDA1T();

            // Only SG_9101 gets spread spectrum. SetSS may recompute the PLL and adjust N, and it
            // restages _ODIV, NINT and NFRAC over the values staged just above.
            if (mSettings.Model == Model.SG_9101)
            {
                SetSS();
            }

            // The second commit makes the target-frequency and spread-spectrum values current
            // before the map is read out.
            foreach (var reg in mPROM.REGs.Values)
            {
                reg.ApplyNextValue2CurrentValue();
            }

            var mem = mPROM.GetMem();
            // These byte positions are set to zero in the array returned by GetMem, after both
            // commits.
            foreach (int _i in new int[] { 1, 5, 6, 7, 8, 9, 10, 11, 16, 17, 18, 19, 20, 21, 22, 23 })
            {
                mem[_i] = 0x00;
            }

            return mem;
        }
        
        public byte[] GetMemory4CSELSearchCore(bool IsAuthorizedRep)
        {
            // Sets FREQ_PROG from the caller's flag: AUTHORISED_REP when true, SGWRITER2
            // otherwise. It then builds the same map as the path that leaves FREQ_PROG alone.
            if (IsAuthorizedRep)
            {
                mSettings.FREQ_PROG = FREQ_PROG.AUTHORISED_REP;
            }
            else
            {
                mSettings.FREQ_PROG = FREQ_PROG.SGWRITER2;
            }
            return GetMemory4CSELSearchCoreWithoutFREQ_PROGChange();
        }

        public byte[] GetMemory4CSELSearchCoreWithoutFREQ_PROGChange()
        {
            // Model, package and ASSY are not restaged on this path, so those registers keep
            // whatever the map already holds.
            SetFREQ_PROG();
            SetTemperature();
            SetFunction();
            SetRiseFallTime();

            // The reference frequency is derived back from the iniODIV, iniNINT and iniNFRAC
            // values already in the map, together with the same model-dependent M. The target
            // calculation therefore uses the reference implied by the first write rather than a
            // fixed 26.
            double M = (mSettings.Model == Model.SG_8018) ? 11 : 10;
            // recalculate Reference Frequency based on current values
            mFreqCalc.CalcReferenceFrequency(
                mPROM.REGs["iniODIV"].Value,
                mPROM.REGs["iniNINT"].Value,
                mPROM.REGs["iniNFRAC"].Value,
                M);

            #region workaround to avoid frequency error
            // workaround for frequency deviation
            if ((mSettings.Model == Model.SG_8101) &
                (mSettings.PKG == PKG.CG_AUTOMOTIVE) &
                (mSettings.Temperature == Temperature.m40p125) &
                (mSettings.FreqTolerance == FreqTolerance.ppm50))
            {
                // Only when all four conditions hold is the PLL aimed slightly low. For example, a
                // 100 MHz request is calculated as 99.998 MHz. The single & evaluates every
                // comparison, but the result is the same as with &&.
                mFreqCalc.CalcPLLSettings(mSettings.OutputFrequency * 0.99998);
            }
            else
            {
                mFreqCalc.CalcPLLSettings(mSettings.OutputFrequency);
            }
            #endregion

            // Fixed analog and loop-filter values are staged for every model on this path. DA1T is
            // staged again by CalcAndSetDA1T further down.
            mPROM.REGs["OE_XEnPUP"].SetNextValue(0x00);
            mPROM.REGs["WeakPDN"].SetNextValue(1);
            mPROM.REGs["VCOKV"].SetNextValue(0x01);
            mPROM.REGs["ICP"].SetNextValue(0x02);
            mPROM.REGs["FDBIAS"].SetNextValue(0x04);
            mPROM.REGs["CP_BLEED"].SetNextValue(0x05);
            mPROM.REGs["LPFC2"].SetNextValue(0x03);
            mPROM.REGs["LPFC3"].SetNextValue(0x03);
            mPROM.REGs["LPFC4"].SetNextValue(0x00);
            // Here LPFR1 follows the VCO frequency of the target calculation just made, which may
            // be the scaled one.
            SetLPFR1(mFreqCalc.VCOFreq);
            mPROM.REGs["LPFR3"].SetNextValue(0x02);
            mPROM.REGs["LPFR4"].SetNextValue(0x00);
            mPROM.REGs["DA3T"].SetNextValue(0x3C);
            mPROM.REGs["DA1T"].SetNextValue(0x3E);

            SetPROG_DATE();

            // These take the divider values from the target-frequency calculation made above.
            mPROM.REGs["_ODIV"].SetNextValue(mFreqCalc.ODIV_REG);
            mPROM.REGs["NINT"].SetNextValue(mFreqCalc.NINT_REG);
            mPROM.REGs["NFRAC"].SetNextValue(mFreqCalc.NFRAC_REG);

            CalcAndSetDAT0();
            CalcAndSetDA1T();

            // TC_EN_2 is staged high before the single commit loop, so it is written together with
            // everything else.
            mPROM.REGs["TC_EN_2"].SetNextValue(1); // For temperature compensation Write. Set HIGH

            if (mSettings.Model == Model.SG_9101)
            {
                SetSS();
            }

            foreach (var reg in mPROM.REGs.Values)
            {
                reg.ApplyNextValue2CurrentValue();
            }

            // The blank flag is cleared only after all registers have been committed.
            Blank4SecondWrite = false;

            return mPROM.GetMem();
        }
        
        void SetModel()
        {
            // Across the three models, TC_OFF is 1 only for SG_8018, and SS_EN_1/SS_EN_2 are 1
            // only for SG_9101. SS, SSON1, SSON2, SS_MODE and SS_RATE start at zero for all three.
            // Any other model throws.
            switch (mSettings.Model)
            {
                case Model.SG_8101:
                    mPROM.REGs["TC_OFF"].SetNextValueMode(0x0, "SG-8101");
                    mPROM.REGs["SS_EN_1"].SetNextValueMode(0x00, "SG-8101");	//SS func
                    mPROM.REGs["SS_EN_2"].SetNextValueMode(0x00, "SG-8101");
                    mPROM.REGs["SS"].SetNextValueMode(0x000000, "SG-8101");
                    mPROM.REGs["SSON1"].SetNextValueMode(0x0, "SG-8101");
                    mPROM.REGs["SSON2"].SetNextValueMode(0x0, "SG-8101");
                    mPROM.REGs["SS_MODE"].SetNextValueMode(0x0, "SG-8101");
                    mPROM.REGs["SS_RATE"].SetNextValueMode(0x00, "SG-8101");
                    break;
                case Model.SG_8018:
                    mPROM.REGs["TC_OFF"].SetNextValueMode(0x1, "SG-8018");
                    mPROM.REGs["SS_EN_1"].SetNextValueMode(0x00, "SG-8018");	//SS func
                    mPROM.REGs["SS_EN_2"].SetNextValueMode(0x00, "SG-8018");
                    mPROM.REGs["SS"].SetNextValueMode(0x000000, "SG-8018");
                    mPROM.REGs["SSON1"].SetNextValueMode(0x0, "SG-8018");
                    mPROM.REGs["SSON2"].SetNextValueMode(0x0, "SG-8018");
                    mPROM.REGs["SS_MODE"].SetNextValueMode(0x0, "SG-8018");
                    mPROM.REGs["SS_RATE"].SetNextValueMode(0x00, "SG-8018");
                    break;
                case Model.SG_9101:
                    mPROM.REGs["TC_OFF"].SetNextValueMode(0x0, "SG-9101");
                    mPROM.REGs["SS_EN_1"].SetNextValueMode(0x01, "SG-9101");	//SS func
                    mPROM.REGs["SS_EN_2"].SetNextValueMode(0x01, "SG-9101");
                    mPROM.REGs["SS"].SetNextValueMode(0x000000, "SG-9101");
                    mPROM.REGs["SSON1"].SetNextValueMode(0x0, "SG-9101");
                    mPROM.REGs["SSON2"].SetNextValueMode(0x0, "SG-9101");
                    mPROM.REGs["SS_MODE"].SetNextValueMode(0x0, "SG-9101");
                    mPROM.REGs["SS_RATE"].SetNextValueMode(0x00, "SG-9101");
                    break;
                default:
                    throw new Exception("Undefined Model");
            }
        }

        void SetPKG()
        {
            // The PKG register receives the enum's numeric value. CE and CE_AMUSE share values, as
            // do the three CG variants and the two CJ variants. UNDEFINED or any other value
            // throws.
            mPROM.REGs["PKG"].SetNextValue((uint)mSettings.PKG);
            switch (mSettings.PKG)
            {
                case PKG.CA:
                    mPROM.REGs["iniDAT0"].SetNextValue(1); // Reg name means "iniDAT0", but this is also defined as DAT0
                    mPROM.REGs["DAT0"].SetNextValue(6);
                    break;
                case PKG.CB:
                    mPROM.REGs["iniDAT0"].SetNextValue(4);
                    mPROM.REGs["DAT0"].SetNextValue(5);
                    break;
                case PKG.CE:
                case PKG.CE_AMUSE:
                    mPROM.REGs["iniDAT0"].SetNextValue(3);
                    mPROM.REGs["DAT0"].SetNextValue(4);

                    break;
                case PKG.CG:
                case PKG.CG_AUTOMOTIVE:
                case PKG.CG_AMUSE:
                    mPROM.REGs["iniDAT0"].SetNextValue(1);
                    mPROM.REGs["DAT0"].SetNextValue(1);

                    break;
                case PKG.CJ:
                case PKG.CJ_AUTOMOTIVE:
                    mPROM.REGs["iniDAT0"].SetNextValue(1);
                    mPROM.REGs["DAT0"].SetNextValue(1);

                    break;
                default:
                    throw new Exception("Out of PKG");
            }
        }

        void SetTemperature()
        {
            // OPE_TEMP stores the numeric value of the Temperature enum directly.
            mPROM.REGs["OPE_TEMP"].SetNextValue((uint)mSettings.Temperature);
        }

        void SetFunction()
        {
            // Pin settings come from GUIFunction, whereas the product suffix uses
            // mSettings.Function. OE and ST differ only in XOE_ST. NC clears XOE_ST and SmartStop
            // and sets ForceOE_ODIV and SSON. SSON and unknown values throw.
            switch (mSettings.GUIFunction)
            {
                case Function.OE:
                    mPROM.REGs["XOE_ST"].SetNextValueMode(0x00, "OE");
                    mPROM.REGs["SmartStop"].SetNextValueMode(0x01, "OE");
                    mPROM.REGs["ForceOE_ODIV"].SetNextValueMode(0x00, "OE");
                    mPROM.REGs["SSON"].SetNextValueMode(0x00, "OE");
                    break;
                case Function.ST:
                    mPROM.REGs["XOE_ST"].SetNextValueMode(0x01, "ST");
                    mPROM.REGs["SmartStop"].SetNextValueMode(0x01, "ST");
                    mPROM.REGs["ForceOE_ODIV"].SetNextValueMode(0x00, "ST");
                    mPROM.REGs["SSON"].SetNextValueMode(0x00, "ST");
                    break;
                case Function.NC:
                    mPROM.REGs["XOE_ST"].SetNextValueMode(0x0, "NC");
                    mPROM.REGs["SmartStop"].SetNextValueMode(0x0, "NC");
                    mPROM.REGs["ForceOE_ODIV"].SetNextValueMode(0x01, "NC");
                    mPROM.REGs["SSON"].SetNextValueMode(0x01, "NC");
                    break;
                case Function.SSON:
                    throw new Exception("This software doesn't support SSON setting");
                default:
                    throw new Exception("Out of defined Function settings");

            }
        }

        void SetRiseFallTime()
        {
            // The RiseFallSpeed register must be a ListREG. Otherwise the as-cast yields null and
            // the first call in the switch throws. Each case stages one code and passes that same
            // single code to SetRuleValue.
            var mREG_TRF = mPROM.REGs["RiseFallSpeed"] as ListREG;
            switch (mSettings.RiseFallTime)
            {
                case RiseFallTime.Default:
                    // In the Default case the boundary is strict. 40.000001 MHz stages code 7,
                    // while exactly 40 MHz stages code 3. EstimatedAsDefault has no case here and
                    // reaches the throwing default.
                    if (mSettings.OutputFrequency > 40) // - default uses fast if freq is more than 40 MHz
                    {
                        mREG_TRF.SetNextValueMode(0x07, "Default");
                        mREG_TRF.SetRuleValue(new uint[] { 7 });
                    }
                    else
                    {
                        mREG_TRF.SetNextValueMode(0x03, "Default");// - default uses slow if freq is less than or equal to 40 MHz
                        mREG_TRF.SetRuleValue(new uint[] { 3 });
                    }
                    break;
                case RiseFallTime.Fast:
                    mREG_TRF.SetNextValueMode(0x07, "Fast");
                    mREG_TRF.SetRuleValue(new uint[] { 7 });
                    break;
                case RiseFallTime.Slow:
                    mREG_TRF.SetNextValueMode(0x02, "Slow");
                    mREG_TRF.SetRuleValue(new uint[] { 2 });
                    break;
                case RiseFallTime.D:
                    mREG_TRF.SetNextValueMode(0x06, "D");
                    mREG_TRF.SetRuleValue(new uint[] { 6 });
                    break;
                case RiseFallTime.E:
                    mREG_TRF.SetNextValueMode(0x05, "E");
                    mREG_TRF.SetRuleValue(new uint[] { 5 });
                    break;
                case RiseFallTime.F:
                    mREG_TRF.SetNextValueMode(0x04, "F");
                    mREG_TRF.SetRuleValue(new uint[] { 4 });
                    break;
                case RiseFallTime.G:
                    mREG_TRF.SetNextValueMode(0x03, "G");
                    mREG_TRF.SetRuleValue(new uint[] { 3 });
                    break;
                case RiseFallTime.H:
                    mREG_TRF.SetNextValueMode(0x01, "H");
                    mREG_TRF.SetRuleValue(new uint[] { 1 });
                    break;
                case RiseFallTime.J:
                    mREG_TRF.SetNextValueMode(0x00, "J");
                    mREG_TRF.SetRuleValue(new uint[] { 0 });
                    break;
                default:
                    throw new Exception("Out of define RiseFallSettings");
            }
        }

        void SetLPFR1(double VCOfrequency)
        {
            // SG_9101 always gets 5. Other models get 1 when the VCO is below 250 and 5 at 250 or
            // above.
            if (mSettings.Model == Model.SG_9101)
            {
                mPROM.REGs["LPFR1"].SetNextValue(0x05);
            }
            else
            {

                if (VCOfrequency < 250)
                {
                    mPROM.REGs["LPFR1"].SetNextValue(0x01);
                }
                else
                {
                    mPROM.REGs["LPFR1"].SetNextValue(0x05);
                }
            }
        }

        void SetASSY()
        {
            mPROM.REGs["ASSY"].SetNextValue((uint)mSettings.ASSY);
        }

        void SetFREQ_PROG()
        {
            mPROM.REGs["FREQ_PROG"].SetNextValue((uint)mSettings.FREQ_PROG);
        }

        void CalcAndSetDAT0()
        {
            // The bands are (0.46, 10], (10, 42], (42, 74], (74, 106], (106, 138] and (138,
            // 170.00001], and each table gives the DAT0 step for band i. CG and CJ step once per
            // band, CE saturates at 4, and CA and CB at 3.
            var freqCntrl = new double[6] { 10.0, 42.0, 74.0, 106.0, 138.0, 170.00001 };
            var DAT0_CJ = new uint[6] { 0x0, 0x1, 0x2, 0x3, 0x4, 0x5 };
            var DAT0_CG = new uint[6] { 0x0, 0x1, 0x2, 0x3, 0x4, 0x5 };
            var DAT0_CE = new uint[6] { 0, 1, 2, 2, 3, 4 };
            var DAT0_CB = new uint[6] { 0, 1, 2, 2, 3, 3 };
            var DAT0_CA = new uint[6] { 0, 1, 2, 2, 3, 3 };


            // 1-b. find correct number
            var i = 0;
            var prevFreq = 0.45999999999999996;    // MHz
            // The loop moves to the next band until the frequency fits. For 50 MHz, band 0 fails,
            // band 1 fails, and band 2 (42, 74] matches, so i = 2. The loop stops at i = 5 without
            // testing it, so anything above 138 MHz, and also anything at or below 0.46 MHz, lands
            // on index 5.
            while (!((prevFreq < mSettings.OutputFrequency) && (mSettings.OutputFrequency <= freqCntrl[i])))
            {
                prevFreq = freqCntrl[i];
                i++;
                if (i == 5) break;
            }

            // For MIVOLIX_DOG the table value is used as is. Every other FREQ_PROG adds the
            // iniDAT0 value already in the map. With CB at 50 MHz, that gives iniDAT0 4 +
            // DAT0_CB[2] = 6.
            var OffSet = (mSettings.FREQ_PROG == FREQ_PROG.MIVOLIX_DOG) ? 0 : mPROM.REGs["iniDAT0"].Value;
            // The chosen table entry is added to OffSet. For example, CE at 120 MHz falls in band
            // 3, DAT0_CE[3] is 2, and with the iniDAT0 of 3 that SetPKG stages for CE, DAT0
            // becomes 5.
            switch (mSettings.PKG)
            {
                case PKG.CA:
                    mPROM.REGs["DAT0"].SetNextValue(OffSet + DAT0_CA[i]);
                    break;
                case PKG.CB:
                    mPROM.REGs["DAT0"].SetNextValue(OffSet + DAT0_CB[i]);
                    break;
                case PKG.CE:
                case PKG.CE_AMUSE:
                    mPROM.REGs["DAT0"].SetNextValue(OffSet + DAT0_CE[i]);
                    break;
                case PKG.CG:
                case PKG.CG_AUTOMOTIVE:
                case PKG.CG_AMUSE:
                    mPROM.REGs["DAT0"].SetNextValue(OffSet + DAT0_CG[i]);
                    break;
                case PKG.CJ:
                case PKG.CJ_AUTOMOTIVE:
                    mPROM.REGs["DAT0"].SetNextValue(OffSet + DAT0_CJ[i]);
                    break;
                default:
                    throw new Exception("Out of defined PKG lineup");
            }


        }


        uint CalcDA1T(FreqTolerance freqTolerance, PKG pkg, Temperature temperature)
        {
            // The offset shifts the whole result by how far iniDA1T sits from 0x3E. ppm15
            // therefore returns iniDA1T itself. For ppm20 and ppm100, iniDA1T 0x40 gives offset 2
            // and DA1T 0x2F.
            var iniDA1T = (int)mPROM.REGs["iniDA1T"].Value;

            var offset = iniDA1T - 0x3E;

            uint DA1T = 0;
            switch (freqTolerance)
            {
                case FreqTolerance.ppm15:
                    DA1T = (uint)(0x3E + offset);
                    break;
                case FreqTolerance.ppm20:
                    DA1T = (uint)(0x2D + offset);
                    break;
                case FreqTolerance.ppm50:
                    // ppm50 applies the offset only for CG_AUTOMOTIVE at m40p125. Every other
                    // ppm50 combination gets a plain 0x3E whatever iniDA1T holds.
                    if (pkg == PKG.CG_AUTOMOTIVE && temperature == Temperature.m40p125)
                    {
                        DA1T = (uint)(0x2D + offset);   // 45
                    }
                    else
                    {
                        DA1T = 0x3E;  // 62
                    }
                    break;
                case FreqTolerance.ppm100:
                    DA1T = (uint)(0x2D + offset);
                    break;
                default:
                    throw new Exception("Out of Frequency Tolerance");
            }

            return DA1T;
        }

        void CalcAndSetDA1T()
        {
            mPROM.REGs["DA1T"].SetNextValue(CalcDA1T(mSettings.FreqTolerance, mSettings.PKG, mSettings.Temperature));
        }

        void SetPROG_DATE()
        {
            // CHECK System date just in case (maybe need to check system clock configuration by BIOS ??)
            // 2015/12/29 in this version developer assumes system clock is correct,we use already calculated
            // number of days from 1st Jan 1970 (int).
            if (DateTime.Now.Year < 2016)
            {
                // PROG_DATE is not staged when the local clock reports a year below 2016.
                throw new Exception("Need to check system clock. Year seems to be lower than 2016 !!");
            }

            // PROG_DATE is the number of whole days from the local clock's now back to the fixed
            // epoch in the code, kept to 10 bits with % 1024. A day count of 20000 stores 20000 −
            // 19·1024 = 544.
            var myDate = new DateTime(1970, 1, 1);
            var ts = DateTime.Now - myDate;
            var days = ts.Days;
            mPROM.REGs["PROG_DATE"].SetNextValue((uint)(days % 1024));
        }

        void SetSS()
        {
            // Centre and down types share the same twelve widths, in percent, from 0.05 to 3.0.
            // Any unlisted type gives width 0 and centre spread.
            if (mSettings.Model == Model.SG_9101)
            {
                double SSwidth;
                bool isDownSpread;

                switch (mSettings.SpreadType)
                {
                    case SPREAD_TYPE.CENTER_0D:
                        SSwidth = 0.05;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_0C:
                        SSwidth = 0.1;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_0B:
                        SSwidth = 0.15;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_0A:
                        SSwidth = 0.2;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_02:
                        SSwidth = 0.25;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_05:
                        SSwidth = 0.5;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_07:
                        SSwidth = 0.75;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_10:
                        SSwidth = 1.0;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_15:
                        SSwidth = 1.5;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_20:
                        SSwidth = 2.0;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_25:
                        SSwidth = 2.5;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.CENTER_30:
                        SSwidth = 3.0;
                        isDownSpread = false;
                        break;
                    case SPREAD_TYPE.DOWN_0C:
                        SSwidth = 0.05;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_0A:
                        SSwidth = 0.1;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_03:
                        SSwidth = 0.15;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_04:
                        SSwidth = 0.2;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_05:
                        SSwidth = 0.25;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_10:
                        SSwidth = 0.5;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_15:
                        SSwidth = 0.75;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_20:
                        SSwidth = 1.0;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_30:
                        SSwidth = 1.5;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_40:
                        SSwidth = 2.0;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_50:
                        SSwidth = 2.5;
                        isDownSpread = true;
                        break;
                    case SPREAD_TYPE.DOWN_60:
                        SSwidth = 3.0;
                        isDownSpread = true;
                        break;
                    default:
                        SSwidth = 0;
                        isDownSpread = false;
                        break;
                }

                if (isDownSpread)  // if isDownSpread, recalc N with changing -SSwidth% value
                {
                    // Down spread moves the PLL to the bottom of the spread band. For 100 MHz at
                    // 0.5 %, it is recalculated for 99.5 MHz. Centre spread keeps the caller's
                    // target calculation.
                    mFreqCalc.CalcPLLSettings(mSettings.OutputFrequency * (1 - SSwidth * 0.01));
                }

                // CalcSSparam reads mFreqCalc.N, so for down spread it must run after the
                // recalculation above and before N is adjusted below.
                uint param = CalcSSparam(SSwidth, isDownSpread);
                // _ODIV is restaged because the down-spread recalculation may have changed the
                // output divider.
                mPROM.REGs["_ODIV"].SetNextValue(mFreqCalc.ODIV_REG);
                mPROM.REGs["SS_EN_1"].SetNextValueMode(0x01, "SG-9101");
                mPROM.REGs["SS_EN_2"].SetNextValueMode(0x01, "SG-9101");
                mPROM.REGs["SS_RATE"].SetNextValue((uint)mSettings.ModulationFrequency);
                mPROM.REGs["SS_MODE"].SetNextValue((uint)mSettings.ModulationProfile);
                mPROM.REGs["SS"].SetNextValue(param);

                // check if Up spread, resetting N if needed
                var formerSSparamCode = param / 4; // shifting 2 bit right
                // Nmap is indexed by the SS code without its two low bits, and its entry scaled by
                // 2^19 is subtracted from N. InverseSS adds the same amount back, so the two
                // tables and scalings must stay in step.
                var Nmap = GetSSparamOffset(mSettings.ModulationProfile);
                mFreqCalc.N -= Nmap[formerSSparamCode] / Math.Pow(2, 19.0); // fraction part is in [0,0.5), not include 0.5 (p.18 of ver.2.3)

                // NINT and NFRAC are staged only after the N adjustment, so they reflect the
                // offset N.
                mPROM.REGs["NINT"].SetNextValue(mFreqCalc.NINT_REG);
                mPROM.REGs["NFRAC"].SetNextValue(mFreqCalc.NFRAC_REG);
            }
        }

        /// <summary>
        /// The coefficient depends on width band and profile. Widths up to 0.5 use 0.995 for all
        /// profiles. Exactly 0.75 uses its own set, and anything else, such as 0.6, falls into the
        /// 1.0-and-above set. A profile missing from the map, such as UNDEFINED, makes the lookup
        /// throw.
        /// </summary>
        uint CalcSSparam(double SSwidthOrg, bool isDownSpread)
        {
            uint ss_x;

            Dictionary<MODULATION_PROFILE, double> modProfileMap;

            if (SSwidthOrg <= 0.5)
            {
                modProfileMap = new Dictionary<MODULATION_PROFILE, double>()
                {
                    {MODULATION_PROFILE.TRIANGLE, 0.995},
                    {MODULATION_PROFILE.HERSHEY_KISS, 0.995},
                    {MODULATION_PROFILE.SINE, 0.995}
                };
            }
            else if (SSwidthOrg == 0.75)
            {
                modProfileMap = new Dictionary<MODULATION_PROFILE, double>()
                {
                    {MODULATION_PROFILE.TRIANGLE, 0.985},
                    {MODULATION_PROFILE.HERSHEY_KISS, 0.97},
                    {MODULATION_PROFILE.SINE, 0.995}
                };
            }
            else // 1.0 <= SSwidthOrg
            {
                modProfileMap = new Dictionary<MODULATION_PROFILE, double>()
                {
                    {MODULATION_PROFILE.TRIANGLE, 0.97},
                    {MODULATION_PROFILE.HERSHEY_KISS, 0.94},
                    {MODULATION_PROFILE.SINE, 0.985}
                };
            }

            // The code is width% × N × 2^16 × coefficient. With width 0.5, N = 20 and SINE, this
            // is 0.005·20·65536·0.995 = 6520.832, floored to 6520. TRIANGLE halves the value
            // before flooring, which would give 3260.
            var ss_x_tmp = SSwidthOrg * 0.01 * mFreqCalc.N * Math.Pow(2, 16);
            ss_x_tmp *= modProfileMap[mSettings.ModulationProfile];

            if (mSettings.ModulationProfile == MODULATION_PROFILE.TRIANGLE) // if TRIANGLE type, one step is double of other 2 types
            {
                ss_x = (uint)Math.Floor(ss_x_tmp / 2);
            }
            else
            {
                ss_x = (uint)Math.Floor(ss_x_tmp);
            }

            // making bit 0 and bit 1 are 0
            ss_x &= 65532; // 65532 = 0xFFFC

            if (isDownSpread)	// if down spread, add 1 after the above operation
            {
                ss_x += 1;
            }

            return ss_x;
        }

        void InverseSS()
        {
            // Decoding starts from whatever mFreqCalc.N holds. Adding the offset back undoes
            // SetSS's subtraction, which restores the N that CalcSSparam was computed with.
            uint ss_x = mPROM.REGs["SS"].Value;
            uint ssOffsetCode = ((ss_x & 65532) >> 2);

            Dictionary<double, SPREAD_TYPE> mapSSWidth;

            var Noffset = GetSSparamOffset(mSettings.ModulationProfile)[ssOffsetCode];
            mFreqCalc.N += Noffset / Math.Pow(2, 19.0);

            mSettings.OutputFrequency = mFreqCalc.OutputFrequency;
            // Bit 0 of the SS code is the spread direction written by CalcSSparam.
            bool isDownSpread = ((ss_x & 0x01) == 0x01);

            var coefficient = new Dictionary<MODULATION_PROFILE, double[]>();
            coefficient.Add(MODULATION_PROFILE.TRIANGLE, new double[] { 0.995, 0.985, 0.97 });
            coefficient.Add(MODULATION_PROFILE.HERSHEY_KISS, new double[] { 0.995, 0.97, 0.94 });
            coefficient.Add(MODULATION_PROFILE.SINE, new double[] { 0.995, 0.995, 0.985 });
            coefficient.Add(MODULATION_PROFILE.UNDEFINED, new double[] { 1, 1, 1 });

            if (isDownSpread)
            {
                mapSSWidth = new Dictionary<double, SPREAD_TYPE>()
                {
                    {0.05, SPREAD_TYPE.DOWN_0C},
                    {0.10, SPREAD_TYPE.DOWN_0A},
                    {0.15, SPREAD_TYPE.DOWN_03},
                    {0.20, SPREAD_TYPE.DOWN_04},
                    {0.25, SPREAD_TYPE.DOWN_05},
                    {0.50, SPREAD_TYPE.DOWN_10},
                    {0.75, SPREAD_TYPE.DOWN_15},
                    {1.00, SPREAD_TYPE.DOWN_20},
                    {1.50, SPREAD_TYPE.DOWN_30},
                    {2.00, SPREAD_TYPE.DOWN_40},
                    {2.50, SPREAD_TYPE.DOWN_50},
                    {3.00, SPREAD_TYPE.DOWN_60}
                };
            }
            else
            {
                mapSSWidth = new Dictionary<double, SPREAD_TYPE>()
                {
                    {0.05, SPREAD_TYPE.CENTER_0D},
                    {0.10, SPREAD_TYPE.CENTER_0C},
                    {0.15, SPREAD_TYPE.CENTER_0B},
                    {0.20, SPREAD_TYPE.CENTER_0A},
                    {0.25, SPREAD_TYPE.CENTER_02},
                    {0.50, SPREAD_TYPE.CENTER_05},
                    {0.75, SPREAD_TYPE.CENTER_07},
                    {1.00, SPREAD_TYPE.CENTER_10},
                    {1.50, SPREAD_TYPE.CENTER_15},
                    {2.00, SPREAD_TYPE.CENTER_20},
                    {2.50, SPREAD_TYPE.CENTER_25},
                    {3.00, SPREAD_TYPE.CENTER_30},
                };
            }

            // The width is found by re-encoding each candidate width with the current N and
            // profile and taking the first exact match. If nothing matches, the width stays 0.5.
            double width = 0.5;
            foreach (double key in mapSSWidth.Keys)
            {
                if (CalcSSparam(key, isDownSpread) == ss_x)
                {
                    width = key;
                    break;
                }
            }

            if (isDownSpread)
            {
                // For down spread, the decoded frequency is the bottom of the band, so dividing by
                // (1 − width/100) restores the nominal output. For example, 99.5 MHz at 0.5 %
                // becomes 100 MHz.
                mFreqCalc.CalcPLLSettings(mFreqCalc.OutputFrequency / (1 - width * 0.01));
                mSettings.OutputFrequency = mFreqCalc.OutputFrequency;
            }

            // The lookup succeeds in both cases, because the fallback 0.5 is a key in both maps.
            mSettings.SpreadType = mapSSWidth[width];

        }

        private string GetSuffix8018()
        {
            // SG-8018 uses exactly the same suffix letters as SG-8101.
            return GetSuffix8101();
        }

        private string GetSuffix8101()
        {
            // The suffix is "T" followed by one letter each for tolerance, temperature range, pin
            // function and rise/fall time. For example, ppm20, m40p85, OE and Default give
            // "TCGPA". Any UNDEFINED or unknown value throws.
            var productName = "T";

            switch (mSettings.FreqTolerance)
            {
                case FreqTolerance.ppm15:
                    productName += "B";
                    break;
                case FreqTolerance.ppm20:
                    productName += "C";
                    break;
                case FreqTolerance.ppm50:
                    productName += "J";
                    break;
                case FreqTolerance.ppm100:
                    productName += "L";
                    break;
                case FreqTolerance.UNDEFINED:
                default:
                    throw new Exception("GetProductName8101: Undefined frequency tolerance");
            }

            switch (mSettings.Temperature)
            {
                case Temperature.m20p70:
                    productName += "B";
                    break;
                case Temperature.m40p85:
                    productName += "G";
                    break;
                case Temperature.m40p105:
                    productName += "H";
                    break;
                case Temperature.m40p125:
                    productName += "J";
                    break;
                case Temperature.UNDEFINED:
                default:
                    throw new Exception("GetProductName8101: Undefined operating temperature range");
            }

            // The suffix reads Function, not the GUIFunction that drives the pin registers.
            switch (mSettings.Function)
            {
                case Function.OE:
                    productName += "P";
                    break;
                case Function.ST:
                    productName += "S";
                    break;
                case Function.NC:
                    productName += "N";
                    break;
                case Function.UNDEFINED:
                default:
                    throw new Exception("GetProductName8101: Undefined #1 pin function");
            }

            switch (mSettings.RiseFallTime)
            {
                case RiseFallTime.Default:
                    productName += "A";
                    break;
                case RiseFallTime.Fast:
                    productName += "B";
                    break;
                case RiseFallTime.Slow:
                    productName += "C";
                    break;
                // EstimatedAsDefault gets the same "A" as Default.
                case RiseFallTime.EstimatedAsDefault:
                    productName += "A";
                    break;
                case RiseFallTime.D:
                    productName += "D";
                    break;
                case RiseFallTime.E:
                    productName += "E";
                    break;
                case RiseFallTime.F:
                    productName += "F";
                    break;
                case RiseFallTime.G:
                    productName += "G";
                    break;
                case RiseFallTime.H:
                    productName += "H";
                    break;
                case RiseFallTime.J:
                    productName += "J";
                    break;
                default:
                    throw new Exception("GetProductName8101: Undefined Tr/Tf");
            }

            return productName;
        }

        private string GetProductName8101()
        {
            // This builds the model, package code and a space, then, unless the map is blank, the
            // frequency with six decimals and the suffix. An example result is "SG-8101CG
            // 25.000000MHz TCGPA". A blank map yields only "SG-8101CG ".
            var productName = "SG-8101";

            switch (mSettings.PKG)
            {
                case PKG.CA:
                    productName += "CA";
                    break;
                case PKG.CB:
                    productName += "CB";
                    break;
                case PKG.CE:
                case PKG.CE_AMUSE:
                    productName += "CE";
                    break;
                case PKG.CG:
                case PKG.CG_AUTOMOTIVE:
                case PKG.CG_AMUSE:
                    productName += "CG";
                    break;
                case PKG.CJ:
                case PKG.CJ_AUTOMOTIVE:
                    productName += "CJ";
                    break;
                case PKG.UNDEFINED:
                default:
                    throw new Exception("GetProductName8101: Undefined PKG size");
            }

            productName += " ";

            if (!IsBlank4SecondWrite())
            {
                // InvariantCulture keeps the decimal separator a dot whatever the machine's
                // regional settings are.
                productName += string.Format(CultureInfo.InvariantCulture, "{0:F6}MHz ", mSettings.OutputFrequency);
                productName += GetSuffix8101();
            }

            return productName;
        }

        private string GetProductName8018()
        {
            // Same layout as the SG-8101 name with the SG-8018 prefix. The suffix comes from
            // GetSuffix8101, so the letters match.
            var productName = "SG-8018";

            switch (mSettings.PKG)
            {
                case PKG.CA:
                    productName += "CA";
                    break;
                case PKG.CB:
                    productName += "CB";
                    break;
                case PKG.CE:
                case PKG.CE_AMUSE:
                    productName += "CE";
                    break;
                case PKG.CG:
                case PKG.CG_AUTOMOTIVE:
                case PKG.CG_AMUSE:
                    productName += "CG";
                    break;
                case PKG.CJ:
                case PKG.CJ_AUTOMOTIVE:
                    productName += "CJ";
                    break;
                case PKG.UNDEFINED:
                default:
                    throw new Exception("GetProductName8018: Undefined PKG size");
            }

            productName += " ";

            if (!IsBlank4SecondWrite())
            {
                productName += string.Format(CultureInfo.InvariantCulture, "{0:F6}MHz ", mSettings.OutputFrequency);
                productName += GetSuffix8101();
            }

            return productName;
        }

    }
}
