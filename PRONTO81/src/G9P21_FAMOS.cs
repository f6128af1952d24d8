/*
 * Turns the current settings into two text outputs for this device family: a product name with a
 * coded suffix, and a spec file of comma-separated records. The name builders read mSettings
 * through chains of switches, each adding a fixed code for one setting and throwing an Exception
 * on an undefined value. SpecFile picks per-package constants and per-model current limits and
 * check flags, then writes a header, the Memory bytes paired with fixed addresses, many fixed test
 * records and the computed limits. It also reads mFreqCalc, mPROM and ErrorWarning, and assigns
 * none of this shared state. If ErrorWarning already holds errors, SpecFile returns the error list
 * instead of a spec.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Diagnostics;
using System.IO.Ports;
using System.IO;
using System.Reflection;
using System.Globalization;

#pragma warning disable 1591    // Disable warning of missing comment
#pragma warning disable 612     // Disable warning of [obsolete]

namespace PRONTO81
{
    public partial class G9P21_FAMOS
    {
        #region SpecFile

        /// <summary>
        /// Builds the ordering suffix by appending one code per setting in a fixed order: spread
        /// type (three characters), pin-1 function, temperature range, modulation frequency,
        /// modulation profile and rise/fall time. For example, CENTER_05, OE, m40p85, RATE25p4k,
        /// TRIANGLE and Default give "C05" + "P" + "G" + "A" + "C" + "A" = "C05PGACA". Any
        /// UNDEFINED or unlisted value throws, so the method returns either a complete suffix or
        /// nothing.
        /// </summary>
        private string GetSuffix9101()
        {
            string retString = "";

            // Every spread code is three characters long, so the later single-letter codes always
            // start at index 3.
            switch (mSettings.SpreadType)
            {
                #region spread list 

                case SPREAD_TYPE.CENTER_0D: retString += "C0D"; break;
                case SPREAD_TYPE.CENTER_0C: retString += "C0C"; break;
                case SPREAD_TYPE.CENTER_0B: retString += "C0B"; break;
                case SPREAD_TYPE.CENTER_0A: retString += "C0A"; break;
                case SPREAD_TYPE.CENTER_02: retString += "C02"; break;
                case SPREAD_TYPE.CENTER_05: retString += "C05"; break;
                case SPREAD_TYPE.CENTER_07: retString += "C07"; break;
                case SPREAD_TYPE.CENTER_10: retString += "C10"; break;
                case SPREAD_TYPE.CENTER_15: retString += "C15"; break;
                case SPREAD_TYPE.CENTER_20: retString += "C20"; break;
                case SPREAD_TYPE.CENTER_25: retString += "C25"; break;
                case SPREAD_TYPE.CENTER_30: retString += "C30"; break;
                case SPREAD_TYPE.DOWN_0C: retString += "D0C"; break;
                case SPREAD_TYPE.DOWN_0A: retString += "D0A"; break;
                case SPREAD_TYPE.DOWN_03: retString += "D03"; break;
                case SPREAD_TYPE.DOWN_04: retString += "D04"; break;
                case SPREAD_TYPE.DOWN_05: retString += "D05"; break;
                case SPREAD_TYPE.DOWN_10: retString += "D10"; break;
                case SPREAD_TYPE.DOWN_15: retString += "D15"; break;
                case SPREAD_TYPE.DOWN_20: retString += "D20"; break;
                case SPREAD_TYPE.DOWN_30: retString += "D30"; break;
                case SPREAD_TYPE.DOWN_40: retString += "D40"; break;
                case SPREAD_TYPE.DOWN_50: retString += "D50"; break;
                case SPREAD_TYPE.DOWN_60: retString += "D60"; break;

                #endregion spread list

                case SPREAD_TYPE.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined Spread function setting");
            }

            switch (mSettings.Function)
            {
                case Function.OE: retString += "P"; break;
                case Function.ST: retString += "S"; break;
                case Function.NC: retString += "N"; break;

                case Function.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined #1 pin function");
            }

            switch (mSettings.Temperature)
            {
                case Temperature.m20p70: retString += "B"; break;
                case Temperature.m40p85: retString += "G"; break;
                case Temperature.m40p105: retString += "H"; break;
                case Temperature.m40p125: retString += "J"; break;

                case Temperature.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined operating temperature range");
            }

            switch (mSettings.ModulationFrequency)
            {
                #region frequency list

                case MODULATION_FREQUENCY.RATE25p4k: retString += "A"; break;
                case MODULATION_FREQUENCY.RATE12p7k: retString += "B"; break;
                case MODULATION_FREQUENCY.RATE8p5k: retString += "C"; break;
                case MODULATION_FREQUENCY.RATE6p3k: retString += "D"; break;

                #endregion frequency list

                case MODULATION_FREQUENCY.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined modulation frequency");
            }

            // The profile switch has no UNDEFINED case of its own. Any value other than the three
            // listed throws through default.
            switch (mSettings.ModulationProfile)
            {
                case MODULATION_PROFILE.TRIANGLE: retString += "C"; break;
                case MODULATION_PROFILE.HERSHEY_KISS: retString += "A"; break;
                case MODULATION_PROFILE.SINE: retString += "B"; break;

                default: throw new Exception("GetProductName9101: Undefined modulation profile");
            }

            switch (mSettings.RiseFallTime)
            {
                case RiseFallTime.Default: retString += "A"; break;
                case RiseFallTime.Fast: retString += "B"; break;
                case RiseFallTime.Slow: retString += "C"; break;

                // EstimatedAsDefault is written with the same letter as Default, so the suffix
                // does not tell the two apart.
                case RiseFallTime.EstimatedAsDefault: retString += "A"; break;

                case RiseFallTime.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined Tr/Tf");
            }

            return retString;
        }

        /// <summary>
        /// Builds the product name as "SG-9101" plus a package code, a space, and then the
        /// frequency and suffix. For example, with PKG.CE, 25 MHz and the suffix above, the result
        /// is "SG-9101CE 25.000000MHz C05PGACA". When IsBlank4SecondWrite() is true, only
        /// "SG-9101CE " is returned, with its trailing space.
        /// </summary>
        private string GetProductName9101()
        {
            string retString = "SG-9101";

            // The AMUSE variants share the code of their base package. The automotive packages add
            // an "A" ("CGA", "CJA"), so they are the only three-letter package codes.
            switch (mSettings.PKG)
            {
                #region PKG selection
                case PKG.CA: retString += "CA"; break;
                case PKG.CB: retString += "CB"; break;
                case PKG.CE: case PKG.CE_AMUSE: retString += "CE"; break;
                case PKG.CG: case PKG.CG_AMUSE: retString += "CG"; break;
                case PKG.CG_AUTOMOTIVE: retString += "CGA"; break;
                case PKG.CJ: retString += "CJ"; break;
                case PKG.CJ_AUTOMOTIVE: retString += "CJA"; break;

                #endregion PKG selection

                case PKG.UNDEFINED:
                default: throw new Exception("GetProductName9101: Undefined PKG size");
            }

            retString += " ";

            // GetSuffix9101 runs only in this branch, so an undefined spread, function or other
            // setting throws only when a frequency is being written.
            if (!IsBlank4SecondWrite())
            {
                // The decimal separator is always ".", whatever the system's culture.
                retString += string.Format(CultureInfo.InvariantCulture, "{0:F6}MHz ", mSettings.OutputFrequency);

                retString += GetSuffix9101();
            }

            return retString;
        }

        /// <summary>
        /// Returns the whole spec file as one string with Environment.NewLine line endings. SpecNo
        /// is written into the header, and Memory holds the bytes written as FAMOS records. Memory
        /// may hold at most 24 bytes: each byte takes its address from oMaskRomAddress by index,
        /// and a longer array raises IndexOutOfRangeException partway through.
        /// </summary>
        private string SpecFile(string SpecNo, byte[] Memory)
        {
            // Address labels paired by index with Memory, so Memory[0] goes with "00", Memory[1]
            // with "04" and Memory[2] with "80". The labels are written exactly as given and are
            // never parsed.
            string[] oMaskRomAddress =
            {
                "00", "04", "80", "84", "88", "8C", "90", "94", "98", "9C",
                "A0", "A4", "A8", "AC", "B0", "B4", "B8", "BC", "C0", "C4",
                "C8", "CC", "D0", "D4"
            };

            // These are all locals filled by the package and model switches below. Every switch
            // path assigns the numeric ones, so they are definitely assigned before they are
            // formatted.
            double tsenser_A, tsenser_B, dat0_dijit, drift_A, drift_B, drift2_A, drift2_B;
            int gateTime, driftStablelaTime, tsencer_Swingtime, tsencer_settime, vco_Swingtime, vco_settime, xtal_1stRotation_Swingtime, xtal_1stRotation_settime;
            double current3_min, current3_max, current4_min, current4_max;
            string freqDrift1_check, freqDrift2_check;
            string tsencerTuning_Check, VCXO_KvMeasure_Check, Xtal_1stRotationMeasure_Check;
            string current1_check;

            string outputFreqOffset;
            string chipID;

            // The check flags start empty because the nested tolerance and temperature switches
            // have no default. Without these starting values, the compiler could not prove the
            // flags assigned on every path.
            tsencerTuning_Check = "";
            VCXO_KvMeasure_Check = "";
            Xtal_1stRotationMeasure_Check = "";

            freqDrift1_check = "";
            freqDrift2_check = "";
            current1_check = "";

            #region Chip ID and Offset Selection
            // Only CG_AUTOMOTIVE uses the "2G002-A2" chip ID. Every other package uses "G9P21-A2",
            // and the value is written later on the ChipID_Cheak record.
            if (mSettings.PKG == PKG.CG_AUTOMOTIVE)
            {
                chipID = "2G002-A2";

                // The -20 ppm offset needs both the -40..125 range and 50 ppm tolerance. The same
                // pair of conditions also moves SG_8101 parts from drift check 1 to drift check 2.
                if (mSettings.Temperature == Temperature.m40p125 && mSettings.FreqTolerance == FreqTolerance.ppm50)
                {
                    outputFreqOffset = "-20";
                }
                else
                {
                    outputFreqOffset = "0";
                }
            }
            else
            {
                chipID = "G9P21-A2";

                outputFreqOffset = "0";
            }

            #endregion Chip ID and Offset Selection

            #region //PKG
            // Package constants for the drift, timing and wait records. In the three listed
            // groups, CA, CB and CE differ in the tsenser pair, the first drift window and
            // dat0_dijit, and CA also has a 900 ms drift stable time instead of 300 ms. The gate
            // time, the second drift window and the swing/set times are the same in every group.
            switch (mSettings.PKG)
            {
                case PKG.CA:
                    tsenser_A = -827.57;
                    tsenser_B = 8.904;

                    drift_A = -0.011;
                    drift_B = 0.014;
                    drift2_A = -0.012;
                    drift2_B = 0.012;

                    gateTime = 100;
                    driftStablelaTime = 900;

                    tsencer_Swingtime = 20;
                    tsencer_settime = 50;
                    vco_Swingtime = 47;
                    vco_settime = 59;
                    xtal_1stRotation_Swingtime = -15;
                    xtal_1stRotation_settime = 25;

                    dat0_dijit = 0.3; // Vdd
                    break;

                case PKG.CB:
                    tsenser_A = -350.89;
                    tsenser_B = 9.428;

                    drift_A = -0.010;
                    drift_B = 0.015;
                    drift2_A = -0.012;
                    drift2_B = 0.012;

                    gateTime = 100;
                    driftStablelaTime = 300;

                    tsencer_Swingtime = 20;
                    tsencer_settime = 50;
                    vco_Swingtime = 47;
                    vco_settime = 59;
                    xtal_1stRotation_Swingtime = -15;
                    xtal_1stRotation_settime = 25;

                    dat0_dijit = 0.2; // Vdd
                    break;

                case PKG.CE: case PKG.CE_AMUSE:
                    tsenser_A = -328.07;
                    tsenser_B = 13.079;

                    drift_A = -0.010;
                    drift_B = 0.015;
                    drift2_A = -0.012;
                    drift2_B = 0.012;

                    gateTime = 100;
                    driftStablelaTime = 300;

                    tsencer_Swingtime = 20;
                    tsencer_settime = 50;
                    vco_Swingtime = 47;
                    vco_settime = 59;
                    xtal_1stRotation_Swingtime = -15;
                    xtal_1stRotation_settime = 25;

                    dat0_dijit = 0.1; // Vdd
                    break;

                // Any package not named here, including CG_AUTOMOTIVE and UNDEFINED, gets this
                // group through default. So package values alone never throw in SpecFile.
                case PKG.CG: case PKG.CG_AMUSE: case PKG.CJ: case PKG.CJ_AUTOMOTIVE: default:
                    tsenser_A = -255.07;
                    tsenser_B = 14.268;

                    drift_A = -0.005;
                    drift_B = 0.020;
                    drift2_A = -0.012;
                    drift2_B = 0.012;

                    gateTime = 100;
                    driftStablelaTime = 300;

                    tsencer_Swingtime = 20;
                    tsencer_settime = 50;
                    vco_Swingtime = 47;
                    vco_settime = 59;
                    xtal_1stRotation_Swingtime = -15;
                    xtal_1stRotation_settime = 25;

                    dat0_dijit = 0.1; // Vdd
                    break;
            }


            #endregion //PKG

            #region //Model
            // Each model sets four supply-current limits, the current1_check code and five ON/OFF
            // test flags. SG_8018 and the default branch compute the same current limits and
            // differ only in the flags and the pull-up/pull-down code.
            switch (mSettings.Model)
            {
                case Model.SG_8018:
                    // The Current3 limits are a linear estimate from VCOFreq and OutputFrequency,
                    // rounded to one decimal with banker's rounding, then widened by -0.8 and
                    // +0.3. For example, VCOFreq 2000 and 25 MHz give 6 + 1.588 + 0.01 = 7.598.
                    // That rounds to 7.6, so the limits are about 6.8 and 7.9.
                    current3_min = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.588 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) -
                            0.8;
                    current3_max = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.588 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) +
                            0.3;
                    // The Current4 limits are ±25 % of a second estimate, rounded after scaling.
                    // With the same numbers, 6 + 1.758 + 0.6525 = 8.4105. Times 0.75 this gives
                    // 6.307875, rounded to 6.3; times 1.25 it gives 10.513125, rounded to 10.5.
                    current4_min = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.758 + 0.0261 *
                            mSettings.OutputFrequency) * 0.75), 1, MidpointRounding.ToEven);
                    current4_max = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.758 + 0.0261 *
                            mSettings.OutputFrequency) * 1.25), 1, MidpointRounding.ToEven);

                    current1_check = "11";  //Output Pull up
                    tsencerTuning_Check = "OFF";
                    VCXO_KvMeasure_Check = "OFF";
                    Xtal_1stRotationMeasure_Check = "OFF";
                    freqDrift1_check = "OFF";
                    freqDrift2_check = "OFF";

                    break;
                // SG_8101 and any model not listed take this branch. It turns on all three tuning
                // and measurement checks, and the frequency tolerance picks which one of the two
                // drift checks runs.
                case Model.SG_8101:
                default:
                    current3_min = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.588 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) -
                            0.8;
                    current3_max = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.588 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) +
                            0.3;
                    current4_min = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.758 + 0.0261 *
                            mSettings.OutputFrequency) * 0.75), 1, MidpointRounding.ToEven);
                    current4_max = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.758 + 0.0261 *
                            mSettings.OutputFrequency) * 1.25), 1, MidpointRounding.ToEven);

                    current1_check = "10";  //Output Pull down

                    tsencerTuning_Check = "ON";
                    VCXO_KvMeasure_Check = "ON";
                    Xtal_1stRotationMeasure_Check = "ON";

                    // The tolerance sets which drift window applies. 15 ppm, and 50 ppm on most
                    // parts, use FreqDrift1. 20 ppm and 100 ppm use FreqDrift2. UNDEFINED turns
                    // both off.
                    switch (mSettings.FreqTolerance)
                    {
                        case FreqTolerance.ppm15:
                            freqDrift1_check = "ON";
                            freqDrift2_check = "OFF";
                            break;
                        case FreqTolerance.ppm20:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "ON";
                            break;
                        case FreqTolerance.ppm50:
                            if (mSettings.PKG == PKG.CG_AUTOMOTIVE && mSettings.Temperature == Temperature.m40p125)
                            {
                                freqDrift1_check = "OFF";
                                freqDrift2_check = "ON";
                            }
                            else
                            {
                                freqDrift1_check = "ON";
                                freqDrift2_check = "OFF";
                            }
                            break;
                        case FreqTolerance.ppm100:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "ON";
                            break;
                        case FreqTolerance.UNDEFINED:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "OFF";
                            break;
                    }
                    break;

                // SG_9101 uses a 1.7 base for Current3 and 1.8 for Current4 where the other models
                // use 1.588 and 1.758. Its drift check is chosen by temperature range, not by
                // tolerance.
                case Model.SG_9101:
                    current3_min = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.7 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) -
                            0.8;
                    current3_max = Math.Round((0.003 * mFreqCalc.VCOFreq + 1.7 + 0.0004 *
                            mSettings.OutputFrequency), 1, MidpointRounding.ToEven) +
                            0.3;

                    current4_min = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.8 + 0.0261 *
                            mSettings.OutputFrequency) * 0.75), 1, MidpointRounding.ToEven);

                    current4_max = Math.Round(((0.003 * mFreqCalc.VCOFreq + 1.8 + 0.0261 *
                            mSettings.OutputFrequency) * 1.25), 1, MidpointRounding.ToEven);

                    current1_check = "10";  //Output Pull down

                    tsencerTuning_Check = "ON";
                    VCXO_KvMeasure_Check = "ON";
                    Xtal_1stRotationMeasure_Check = "ON";

                    // The two narrower ranges use FreqDrift1, while -40..105, -40..125 and
                    // UNDEFINED use FreqDrift2. So an undefined range still enables a drift check
                    // here.
                    switch (mSettings.Temperature)
                    {
                        case Temperature.m20p70:
                            freqDrift1_check = "ON";
                            freqDrift2_check = "OFF";
                            break;
                        case Temperature.m40p85:
                            freqDrift1_check = "ON";
                            freqDrift2_check = "OFF";
                            break;
                        case Temperature.m40p105:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "ON";
                            break;
                        case Temperature.m40p125:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "ON";
                            break;
                        case Temperature.UNDEFINED:
                            freqDrift1_check = "OFF";
                            freqDrift2_check = "ON";
                            break;
                    }

                    break;
            }
            #endregion //Model

            string specStr;

            #region Check spec

            specStr = "";

            // The error check runs after all limits are computed but before anything is written.
            // With any recorded error, the caller gets a "--- Error ---" block with one message
            // per line instead of a spec, and nothing tells the two apart except their content.
            if (ErrorWarning.CountError != 0)
            {
                specStr = "--- Error ---" + Environment.NewLine;

                foreach (string s in ErrorWarning.ErrorMessage)
                {
                    specStr += s + Environment.NewLine;
                }

                return specStr;
            }

            #endregion Check spec

            #region SpecFile header

            //--Header
            specStr = "//------------------------------------------------------------" + Environment.NewLine;
            // The "//" lines form a human-readable banner. The machine-readable records start at
            // SpecFileVersion, as "Name,value[,unit]" lines.
            specStr += $"// SpecFile: {SpecNo}" + Environment.NewLine;
            specStr += $"//   Generated by {Path.GetFileName(Assembly.GetExecutingAssembly().Location)}" + Environment.NewLine;
            specStr += $"//      Version: {FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}" + Environment.NewLine;
            specStr += $"//      Date:    {DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}" + Environment.NewLine;
            specStr += "//------------------------------------------------------------" + Environment.NewLine;

            specStr += $"SpecFileVersion,{FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion.Replace(".", "")}" + Environment.NewLine;
            specStr += $"GenerationDate,{DateTime.Now.ToString("yyyy/M/d H:mm", CultureInfo.InvariantCulture)}" + Environment.NewLine;
            specStr += $"SpecNo,{SpecNo}" + Environment.NewLine;
            // Underscores in the enum name become hyphens, so Model.SG_9101 is written as
            // "SG-9101". The package is written as the raw enum name, such as "CG_AUTOMOTIVE".
            specStr += $"Model,{mSettings.Model.ToString().Replace("_", "-")}" + Environment.NewLine;
            specStr += $"Package,{mSettings.PKG}" + Environment.NewLine;
            // Numbers and dates are written in the invariant culture, so no decimal comma splits a
            // field.
            specStr += FormattableString.Invariant($"OutputFreq,{mSettings.OutputFrequency:F6},[MHz]") + Environment.NewLine;
            specStr += $"OutputFreqOffset,{outputFreqOffset},[ppm]" + Environment.NewLine;
            // This record carries the "10"/"11" pull-down/pull-up code chosen by the model switch.
            specStr += $"MPBlankFreq,{current1_check},[MHz]" + Environment.NewLine;
            specStr += "XtalFreq,-5000,[ppm]" + Environment.NewLine;
            specStr += $"Safix,{GetSuffix()}" + Environment.NewLine;
            // The stop function comes from the PROM registers, not from mSettings.Function. XOE_ST
            // nonzero gives ST. XOE_ST zero gives OE when SmartStop is 1, and NC otherwise.
            if (mPROM.REGs["XOE_ST"].Value == 0)
            {
                if (mPROM.REGs["SmartStop"].Value == 1)
                {
                    specStr += "StopFunction,OE" + Environment.NewLine;
                }
                else
                {
                    specStr += "StopFunction,NC" + Environment.NewLine;
                }
            }
            else
            {
                specStr += "StopFunction,ST" + Environment.NewLine;
            }
            specStr += "OperatingMode,1" + Environment.NewLine;
            specStr += "Vcc(Low),1.62,[V]" + Environment.NewLine;
            specStr += "Vcc(Mid),2.5,[V]" + Environment.NewLine;
            specStr += "Vcc(High),3,[V]" + Environment.NewLine;
            specStr += "Vp,6,[V]" + Environment.NewLine;

            #endregion SpecFile header

            #region FAMOS

            // Each byte is written as two uppercase hex digits next to its address. For example,
            // Memory[1] = 10 becomes "FAMOS,04,0A".
            for (int i = 0; i < Memory.Length; i++)
            {
                specStr += $"FAMOS,{oMaskRomAddress[i]},{Memory[i]:X02}" + Environment.NewLine;
            }

            specStr += "TS_A,-0.0077" + Environment.NewLine;
            specStr += "TS_B,0.2467" + Environment.NewLine;
            specStr += "DAT0_Dijit,0.0025" + Environment.NewLine;
            specStr += "Kv_A,-0.2487" + Environment.NewLine;
            specStr += "Kv_B,16.347" + Environment.NewLine;

            // The Drift_A and Drift_B records carry the package's tsenser_A and tsenser_B values,
            // and Drift_Wait carries dat0_dijit. Invariant formatting keeps a "." in these doubles
            // on any system culture.
            specStr += FormattableString.Invariant($"Drift_A,{tsenser_A}") + Environment.NewLine;
            specStr += FormattableString.Invariant($"Drift_B,{tsenser_B}") + Environment.NewLine;
            specStr += FormattableString.Invariant($"Drift_Wait,{dat0_dijit},sec") + Environment.NewLine;


            specStr += $"GateTime,{gateTime},msec" + Environment.NewLine;

            specStr += "Margin read setting_A,C87" + Environment.NewLine;
            specStr += "Margin read setting_B,CAB" + Environment.NewLine;

            specStr += "Drift1_DAT1T,62" + Environment.NewLine;
            specStr += "Drift2_DAT1T,45" + Environment.NewLine;

            specStr += $"Drift_Statable_time,{driftStablelaTime},msec" + Environment.NewLine;

            // The chip-ID check is always written as ON, with the ID picked by package.
            specStr += $"ChipID_Cheak,ON,{chipID}" + Environment.NewLine;

            // Each measurement record is the name, the model's ON/OFF flag, and then the package
            // swing and set times.
            specStr += $"TsencerTuning,{tsencerTuning_Check},{tsencer_Swingtime},{tsencer_settime}" + Environment.NewLine;
            specStr += $"VCXO_KvMeasure,{VCXO_KvMeasure_Check},{vco_Swingtime},{vco_settime}" + Environment.NewLine;
            specStr += $"Xtal_1stRotationMeasure,{Xtal_1stRotationMeasure_Check},{xtal_1stRotation_Swingtime},{xtal_1stRotation_settime}" + Environment.NewLine;

            specStr += "RefarenceFreqMesure,ON,25740000,26000000" + Environment.NewLine;
            specStr += "MPBLANKCurrentMode,OFF" + Environment.NewLine;

            specStr += "FAMOS_ErasingCheak,ON" + Environment.NewLine;
            specStr += "FAMOS_Write1,ON" + Environment.NewLine;

            specStr += "MarginRead1,ON" + Environment.NewLine;

            specStr += "FAMOS_Write2,ON" + Environment.NewLine;

            specStr += "MarginRead2,ON" + Environment.NewLine;

            specStr += "OutTerminal1,ON,4.5,10,mA" + Environment.NewLine;
            specStr += "OutTerminal2,ON,-10,-4.5,mA" + Environment.NewLine;

            specStr += "OE_Leak,ON,-300,300,nA" + Environment.NewLine;
            specStr += "Out_Leak,ON,-300,300,nA" + Environment.NewLine;

            specStr += "Freq,ON,-1,1,MHz" + Environment.NewLine;

            // Both drift records are always written, each with its own window. The model switch
            // normally sets exactly one of them ON; both are OFF only for SG_8018 or an UNDEFINED
            // tolerance.
            specStr += FormattableString.Invariant($"FreqDrift1,{freqDrift1_check},{drift_A},{drift_B},ppm") + Environment.NewLine;
            specStr += FormattableString.Invariant($"FreqDrift2,{freqDrift2_check},{drift2_A},{drift2_B},ppm") + Environment.NewLine;

            specStr += "Current1,ON,-50,250,uA" + Environment.NewLine;
            specStr += "Current2,ON,-1,1,uA" + Environment.NewLine;
            // The computed current limits appear only here, formatted invariantly with the
            // precision left after rounding and widening.
            specStr += FormattableString.Invariant($"Current3,ON,{current3_min},{current3_max},mA") + Environment.NewLine;
            specStr += FormattableString.Invariant($"Current4,ON,{current4_min},{current4_max},mA") + Environment.NewLine;

            // Only SG_9101 gets spread-rate windows. For every other model both records are
            // written as OFF with zero limits.
            if (mSettings.Model == Model.SG_9101)
            {
                // At 5 MHz and above, the high window is +0.1 % to +0.3 % and the low window is
                // -0.3 % to -0.1 % of the output frequency, in Hz. At 25 MHz that gives 25,025,000
                // to 25,075,000 Hz and 24,925,000 to 24,975,000 Hz.
                if ((mSettings.OutputFrequency) >= 5)
                {
                    specStr += FormattableString.Invariant($"SS_RateHigh,ON,{((mSettings.OutputFrequency * 1.001) * Math.Pow(10, 6))},{((mSettings.OutputFrequency * 1.003) * Math.Pow(10, 6))},Hz") + Environment.NewLine;
                    specStr += FormattableString.Invariant($"SS_RateLow,ON,{((mSettings.OutputFrequency * 0.997) * Math.Pow(10, 6))},{((mSettings.OutputFrequency * 0.999) * Math.Pow(10, 6))},Hz") + Environment.NewLine;
                }
                else
                {
                    // Below 5 MHz the windows are +0.05 % to +0.35 % and -0.35 % to -0.05 %. At 4
                    // MHz that gives 4,002,000 to 4,014,000 Hz and 3,986,000 to 3,998,000 Hz.
                    specStr += FormattableString.Invariant($"SS_RateHigh,ON,{((mSettings.OutputFrequency * 1.0005) * Math.Pow(10, 6))},{((mSettings.OutputFrequency * 1.0035) * Math.Pow(10, 6))},Hz") + Environment.NewLine;
                    specStr += FormattableString.Invariant($"SS_RateLow,ON, {((mSettings.OutputFrequency * 0.9965) * Math.Pow(10, 6))},{((mSettings.OutputFrequency * 0.9995) * Math.Pow(10, 6))},Hz") + Environment.NewLine;
                }
            }
            else
            {
                specStr += "SS_RateHigh,OFF,0,0,Hz" + Environment.NewLine;
                specStr += "SS_RateLow,OFF,0,0,Hz" + Environment.NewLine;
            }

            // The register dump goes last, with each line prefixed by "// " so that it sits in the
            // file as comments after the records.
            foreach (string s in DumpReg())
            {
                specStr += "// " + s + Environment.NewLine;
            }

            #endregion FAMOS

            return specStr;
        }
        #endregion //SpecFile
    }
}
