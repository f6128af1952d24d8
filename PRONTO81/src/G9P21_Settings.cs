/*
 * Turns a part-number string for one of three oscillator families into enum fields, then reports
 * invalid combinations. An IsValidProductName* method tests the anchored pattern. The matching
 * SetProductName* method reruns it and reads the capture groups by index. It maps each code
 * through a per-position dictionary, stores UNDEFINED when a code is missing, and lets
 * Undefined_Sign_Check decide the Boolean result. ErrorCheck then reads the stored fields and
 * appends messages to an ErrorWarning. The lookup tables are instance fields shared by all three
 * parsers, and the 9101 parser derives the tolerance from the temperature instead of reading a
 * letter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PRONTO81
{
    /// <summary>
    /// Holds one device configuration parsed from a part number. The GUI* fields keep what the part
    /// number gives so it can be checked against the blank device's own values.
    /// </summary>
    class G9P21_Settings
    {
        /// <summary>
        /// Leaves every property at its type's default; the fields hold a configuration only after
        /// a SetProductName* method runs or the caller assigns them.
        /// </summary>
        public G9P21_Settings()
        {

        }

        // member variables
        public Model Model { get; set; }
        /// <summary>
        /// Each SetProductName* method gives GUIModel the same value as Model, so
        /// CheckModelConsistency reports a model mismatch only if one of them is changed
        /// afterwards.
        /// </summary>
        public Model GUIModel { get; set; }
        public PKG PKG { get; set; }
        /// <summary>
        /// Filled alongside PKG; Undefined_Sign_Check fails the parse if it is UNDEFINED, and
        /// CheckModelConsistency compares it with PKG.
        /// </summary>
        public PKG GUIPKG { get; set; }
        /// <summary>
        /// For 8101 and 8018 this comes from the tolerance letter; for 9101 it is derived from
        /// Temperature by SG9101TemperatureToFrequencyPrecision.
        /// </summary>
        public FreqTolerance FreqTolerance { get; set; }
        public Temperature Temperature { get; set; }
        public Function Function { get; set; }
        /// <summary>
        /// Copied from Function at parse time, so the two start equal and CheckModelConsistency
        /// compares them later.
        /// </summary>
        public Function GUIFunction { get; set; }
        public RiseFallTime RiseFallTime { get; set; }
        public ASSY ASSY { get; set; }
        public FREQ_PROG FREQ_PROG { get; set; }
        /// <summary>
        /// For 9101 these three come from the part number; the 8101 and 8018 parsers write fixed
        /// defaults (CENTER_02, RATE25p4k, TRIANGLE) only when the parse succeeds.
        /// </summary>
        public SPREAD_TYPE SpreadType { get; set; }
        public MODULATION_FREQUENCY ModulationFrequency { get; set; }
        public MODULATION_PROFILE ModulationProfile { get; set; }
        /// <summary>
        /// In MHz. The pattern allows up to three integer digits and six decimals, so a parsed
        /// value lies between 0 and 999.999999 before any range check.
        /// </summary>
        public Double OutputFrequency { get; set; }

        #region Error and Warning Check Methods

        /// <summary>
        /// Runs every check and adds messages to err; it does not stop at the first failure.
        /// DisableGUICheck skips the frequency range check and the GUI/device consistency check.
        /// </summary>
        public void ErrorCheck(ref ErrorWarning err, bool DisableGUICheck = false)
        {
            // Each check appends to the same err. The tolerance check guards its own table lookup,
            // but CheckPKGTemperature has none, and if it throws the remaining checks do not run.
            CheckToleranceTemperature(ref err);
            CheckPKGTemperature(ref err);

            CheckRiseFallTime(ref err);

            // SSON is reported whether or not DisableGUICheck is set.
            CheckSSONFunction(ref err);

            if (!DisableGUICheck)
            {
                // The inclusive bounds 0.67 and 170 MHz are the same points at which
                // G9P21_FrequencyCalculator.CalcPLLSettings switches to fixed ODIV and N.
                CheckOutputFrequency(ref err);
                CheckModelConsistency(ref err);
            }
        }
        #endregion

        #region Set each variable method from product name
        /// <summary>
        /// The match is anchored only at the start, so text after the letters is accepted. It is
        /// case-sensitive, so "mhz" fails. Example: "SG-8101CA 25MHz TJHPA" matches with package
        /// CA, frequency 25 and letters JHPA.
        /// </summary>
        public Boolean IsValidProductName8101(String ProductName)
        {
            // Group 2 is the package, group 3 the MHz value, and group 5 the four or five letters
            // after T: tolerance, temperature, function, rise/fall. The 5th letter is matched but
            // not read. "SG-*" allows any number of hyphens.
            String regex1 = @"^(SG-*8101)(CA|CB|CE|CG|CGA|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*T([A-Z]{4,5})";
            return Regex.IsMatch(ProductName, regex1);
        }

        /// <summary>
        /// Only the function and rise/fall letters vary here. Example: "SG-8018CB 8MHz TJHNC" gives
        /// function letter N and rise/fall letter C.
        /// </summary>
        public Boolean IsValidProductName8018(String ProductName)
        {
            // Groups 5 to 8 are single letters for tolerance, temperature, function and rise/fall.
            // The pattern fixes tolerance to J and temperature to H.
            String regex1 = @"^(SG-*8018)(CA|CB|CE|CG|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*T(J)(H)([A-Z])([A-Z])";
            return Regex.IsMatch(ProductName, regex1);
        }

        /// <summary>
        /// The third spread character is matched by "." and may be any character, so SpreadTable
        /// alone decides whether it is valid. Example: "SG-9101CB 100MHz C02PBACA" gives spread C02
        /// and letters PBACA.
        /// </summary>
        public Boolean IsValidProductName9101(String ProductName)
        {
            // Group 5 is the spread code (C or D, a digit, any character). Group 6 holds 5 or 6
            // letters: function, temperature, modulation rate, profile, rise/fall.
            String regex1 = @"^(SG-*9101)(CA|CB|CE|CG|CGA|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*([CD]\d.)([A-Z]{5,6})";
            return Regex.IsMatch(ProductName, regex1);
        }

        /// <summary>
        /// After the shared prefix the three patterns require different model digits, so at most
        /// one can match and the order of the tests does not change the result. A null name makes
        /// Regex.IsMatch throw ArgumentNullException.
        /// </summary>
        public Boolean IsValidProductName(String ProductName)
        {
            if (IsValidProductName8018(ProductName))
            {
                return true;
            }
            if (IsValidProductName8101(ProductName))
            {
                return true;
            }
            if (IsValidProductName9101(ProductName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fields are assigned as parsing proceeds, so when the final check returns false the
        /// parsed fields already hold the new values, some of them UNDEFINED.
        /// </summary>
        public Boolean SetProductName8101(String ProductName)
        {
            if (!IsValidProductName8101(ProductName))
            {
                return false;
            }

            MatchCollection mc = null;
            // The pattern without ^ must stay in step with IsValidProductName8101's groups,
            // because groups are read by index. The validity check already ran, so mc[0] exists.
            String regex1 = @"(SG-*8101)(CA|CB|CE|CG|CGA|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*T([A-Z]{4,5})";
            // Because the anchored check has passed, the leftmost match of this unanchored pattern
            // starts at position 0 and yields the same groups.
            mc = Regex.Matches(ProductName, regex1);

            Model = Model.SG_8101;
            GUIModel = Model.SG_8101;

            // For "CGA" the alternation tries CG first, fails because the next character is A, not
            // a digit or separator, and backtracks to CGA. The full three-letter code therefore
            // reaches the table.
            if (PkgTable.ContainsKey(mc[0].Groups[2].Value))
            {
                PKG = PkgTable[mc[0].Groups[2].Value];
                GUIPKG = PkgTable[mc[0].Groups[2].Value];
            }
            else
            {
                PKG = PKG.UNDEFINED;
                // PkgTable holds every alternative the pattern allows, so this branch is not
                // reached with the current tables.
                GUIPKG = PkgTable[mc[0].Groups[2].Value];
            }

            // The part number always writes "." as the decimal separator, whatever the culture.
            OutputFrequency = Double.Parse(mc[0].Groups[3].Value, CultureInfo.InvariantCulture);

            // Group 5 letters are read by position: 0 tolerance, 1 temperature, 2 function, 3
            // rise/fall. With "JHPA", J gives ppm50.
            if (FreqToleranceTable.ContainsKey(mc[0].Groups[5].Value.Substring(0,1)))
            {
                FreqTolerance = FreqToleranceTable[mc[0].Groups[5].Value.Substring(0, 1)];
            }
            else
            {
                FreqTolerance = PRONTO81.FreqTolerance.UNDEFINED;
            }

            // Continuing the example, H gives m40p105.
            if (TemperatureTable.ContainsKey(mc[0].Groups[5].Value.Substring(1, 1)))
            {
                Temperature = TemperatureTable[mc[0].Groups[5].Value.Substring(1, 1)];
            }
            else
            {
                Temperature = PRONTO81.Temperature.UNDEFINED;
            }

            // P gives OE; any letter other than P, S or N gives UNDEFINED.
            if (FunctionTable.ContainsKey(mc[0].Groups[5].Value.Substring(2, 1)))
            {
                Function = FunctionTable[mc[0].Groups[5].Value.Substring(2, 1)];
            }
            else
            {
                Function = PRONTO81.Function.UNDEFINED;
            }
            GUIFunction = Function;

            // A gives Default, completing the example as ppm50, m40p105, OE and Default.
            if (RisefallTable.ContainsKey(mc[0].Groups[5].Value.Substring(3, 1)))
            {
                RiseFallTime = RisefallTable[mc[0].Groups[5].Value.Substring(3, 1)];
            }
            else
            {
                RiseFallTime = PRONTO81.RiseFallTime.UNDEFINED;
            }

            // Returns false if any field is UNDEFINED. The spread and modulation defaults are set
            // only on success; on failure they keep their old values.
            if (Undefined_Sign_Check())
            {
                SpreadType = PRONTO81.SPREAD_TYPE.CENTER_02;
                ModulationFrequency = PRONTO81.MODULATION_FREQUENCY.RATE25p4k;
                ModulationProfile = PRONTO81.MODULATION_PROFILE.TRIANGLE;
                return true;
            }
            return false;
        }

        public Boolean SetProductName8018(String ProductName)
        {
            if (!IsValidProductName8018(ProductName))
            {
                return false;
            }
            MatchCollection mc = null;
            // The group numbers differ from 8101: groups 5 to 8 each hold one letter, so no
            // Substring is needed.
            String regex1 = @"(SG-*8018)(CA|CB|CE|CG|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*T(J)(H)([A-Z])([A-Z])";
            mc = Regex.Matches(ProductName, regex1);
            Model = Model.SG_8018;
            GUIModel = Model.SG_8018;

            if (PkgTable.ContainsKey(mc[0].Groups[2].Value))
            {
                PKG = PkgTable[mc[0].Groups[2].Value];
                GUIPKG = PkgTable[mc[0].Groups[2].Value];
            }
            else
            {
                PKG = PKG.UNDEFINED;
                GUIPKG = PkgTable[mc[0].Groups[2].Value];
            }

            OutputFrequency = Double.Parse(mc[0].Groups[3].Value, CultureInfo.InvariantCulture);

            // The pattern allows only J here, so FreqTolerance is always ppm50 and the 8018
            // tolerance check passes for a freshly parsed name.
            if (FreqToleranceTable.ContainsKey(mc[0].Groups[5].Value))
            {
                FreqTolerance = FreqToleranceTable[mc[0].Groups[5].Value];
            }
            else
            {
                FreqTolerance = PRONTO81.FreqTolerance.UNDEFINED;
            }

            // Group 6 is always H, which TemperatureTable maps to m40p105, the only temperature
            // the 8018 check accepts.
            if (TemperatureTable.ContainsKey(mc[0].Groups[6].Value))
            {
                Temperature = TemperatureTable[mc[0].Groups[6].Value];
            }
            else
            {
                Temperature = PRONTO81.Temperature.UNDEFINED;
            }

            if (FunctionTable.ContainsKey(mc[0].Groups[7].Value))
            {
                Function = FunctionTable[mc[0].Groups[7].Value];
            }
            else
            {
                Function = PRONTO81.Function.UNDEFINED;
            }
            GUIFunction = Function;

            if (RisefallTable.ContainsKey(mc[0].Groups[8].Value))
            {
                RiseFallTime = RisefallTable[mc[0].Groups[8].Value];
            }
            else
            {
                RiseFallTime = PRONTO81.RiseFallTime.UNDEFINED;
            }

            // Same gating as the 8101 parser: the spread and modulation defaults are written only
            // on success.
            if (Undefined_Sign_Check())
            {
                SpreadType = PRONTO81.SPREAD_TYPE.CENTER_02;
                ModulationFrequency = PRONTO81.MODULATION_FREQUENCY.RATE25p4k;
                ModulationProfile = PRONTO81.MODULATION_PROFILE.TRIANGLE;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the other two parsers, this one reads the spread and modulation fields from the
        /// name, and they take part in the final result.
        /// </summary>
        public Boolean SetProductName9101(String ProductName)
        {
            if (!IsValidProductName9101(ProductName))
            {
                return false;
            }

            MatchCollection mc = null;
            String regex1 = @"(SG-*9101)(CA|CB|CE|CG|CGA|CJ)[\s_]*(\d{1,3}(\.\d{1,6})?)[\s_]*MHz[\s_]*([CD]\d.)([A-Z]{5,6})";
            mc = Regex.Matches(ProductName, regex1);

            // Model must be set before the temperature step below, because
            // SG9101TemperatureToFrequencyPrecision does nothing unless Model is SG_9101.
            Model = Model.SG_9101;
            GUIModel = Model.SG_9101;

            if (PkgTable.ContainsKey(mc[0].Groups[2].Value))
            {
                PKG = PkgTable[mc[0].Groups[2].Value];
                GUIPKG = PkgTable[mc[0].Groups[2].Value];
            }
            else
            {
                // An unknown package leaves both PKG and GUIPKG UNDEFINED, so Undefined_Sign_Check
                // returns false.
                PKG = PRONTO81.PKG.UNDEFINED;
                GUIPKG = PRONTO81.PKG.UNDEFINED;
            }

            OutputFrequency = Double.Parse(mc[0].Groups[3].Value, CultureInfo.InvariantCulture);

            // Example: "C02" maps to CENTER_02. "C0Z" passes the pattern but has no key, so
            // SpreadType becomes UNDEFINED and the method returns false.
            if (SpreadTable.ContainsKey(mc[0].Groups[5].Value))
            {
                SpreadType = SpreadTable[mc[0].Groups[5].Value];
            }
            else
            {
                SpreadType = PRONTO81.SPREAD_TYPE.UNDEFINED;
            }

            // Group 6 letters are read by position: 0 function, 1 temperature, 2 modulation rate,
            // 3 profile, 4 rise/fall; a sixth letter is matched but never read. With "PBACA", P
            // gives OE.
            if (FunctionTable.ContainsKey(mc[0].Groups[6].Value.Substring(0, 1)))
            {
                Function = FunctionTable[mc[0].Groups[6].Value.Substring(0, 1)];
            }
            else
            {
                Function = PRONTO81.Function.UNDEFINED;
            }
            GUIFunction = Function;

            // Continuing the example, B gives m20p70, and the derived tolerance is then ppm15.
            if (TemperatureTable.ContainsKey(mc[0].Groups[6].Value.Substring(1, 1)))
            {
                Temperature = TemperatureTable[mc[0].Groups[6].Value.Substring(1, 1)];
                // Called only after Temperature is set; it derives FreqTolerance from it. A 9101
                // part number carries no tolerance letter.
                SG9101TemperatureToFrequencyPrecision();
            }
            else
            {
                // FreqTolerance is not assigned on this path and keeps its previous value; the
                // parse still fails because Temperature is UNDEFINED.
                Temperature = PRONTO81.Temperature.UNDEFINED;
            }

            // Continuing the example, A gives RATE25p4k.
            if (ModulationRateTable.ContainsKey(mc[0].Groups[6].Value.Substring(2, 1)))
            {
                ModulationFrequency = ModulationRateTable[mc[0].Groups[6].Value.Substring(2, 1)];
            }
            else
            {
                ModulationFrequency = PRONTO81.MODULATION_FREQUENCY.UNDEFINED;
            }

            // C gives TRIANGLE.
            if (ModulationProfileTable.ContainsKey(mc[0].Groups[6].Value.Substring(3, 1)))
            {
                ModulationProfile = ModulationProfileTable[mc[0].Groups[6].Value.Substring(3, 1)];
            }
            else
            {
                ModulationProfile = PRONTO81.MODULATION_PROFILE.UNDEFINED;
            }

            // A gives Default.
            if (RisefallTable.ContainsKey(mc[0].Groups[6].Value.Substring(4, 1)))
            {
                RiseFallTime = RisefallTable[mc[0].Groups[6].Value.Substring(4, 1)];
            }
            else
            {
                RiseFallTime = PRONTO81.RiseFallTime.UNDEFINED;
            }

            // A spread or modulation code that is not in its table fails the parse too.
            return Undefined_Sign_Check() && SpreadType != PRONTO81.SPREAD_TYPE.UNDEFINED &&
                ModulationFrequency != PRONTO81.MODULATION_FREQUENCY.UNDEFINED && ModulationProfile != PRONTO81.MODULATION_PROFILE.UNDEFINED;
        }

        /// <summary>
        /// Does nothing unless Model is SG_9101. Unknown temperatures fall back to 20 ppm.
        /// </summary>
        public void SG9101TemperatureToFrequencyPrecision()
        {
            if (this.Model == Model.SG_9101)
            {
                // Each temperature maps to a tolerance listed in its
                // TemperatureToleranceCombination entry: m20p70 and m40p85 give ppm15, m40p105
                // gives ppm20, m40p125 gives ppm100. A 9101 parsed with a known temperature
                // therefore passes that combination check.
                if ((this.Temperature == Temperature.m20p70) ||
                    (this.Temperature == Temperature.m40p85))
                {
                    this.FreqTolerance = FreqTolerance.ppm15;
                }
                else if (this.Temperature == Temperature.m40p105)
                {
                    this.FreqTolerance = FreqTolerance.ppm20;
                }
                else if (this.Temperature == Temperature.m40p125)
                {
                    this.FreqTolerance = FreqTolerance.ppm100;
                }
                else
                {
                    // Reached for UNDEFINED and for any temperature not listed above.
                    this.FreqTolerance = FreqTolerance.ppm20;
                }
            }
        }

        #region Allowed Tolerance Combination Check

        /// <summary>
        /// Throws KeyNotFoundException for a temperature missing from the table, such as UNDEFINED.
        /// </summary>
        public FreqTolerance[] AllowedTolerance(Temperature temperature)
        {
            // Example: m40p105 returns ppm20 and ppm50.
            return TemperatureToleranceCombination[temperature];
        }
        #endregion

        #endregion

        #region private methods


        /// <summary>
        /// Counts the messages added by the first four checks; the combination lookup below runs
        /// only while this count is zero.
        /// </summary>
        private void CheckToleranceTemperature(ref ErrorWarning err)
        {
            Int32 error_number = 0;

            if (this.FreqTolerance == FreqTolerance.UNDEFINED)
            {
                err.AddErrorMessage("This frequency tolerance letter is not valid.");
                error_number++;
            }

            if (this.Temperature == Temperature.UNDEFINED)
            {
                err.AddErrorMessage("This operating temperature letter is not valid.");
                error_number++;
            }

            // For names from SetProductName8018 these two checks pass by construction. They fire
            // only when the tolerance or temperature differs from what that parser produces.
            if (this.Model == Model.SG_8018 && !(this.FreqTolerance == FreqTolerance.ppm50))
            {
                err.AddErrorMessage("SG-8018 series supports only 50 ppm.");
                error_number++;
            }

            if (this.Model == Model.SG_8018 && !(this.Temperature == Temperature.m40p105))
            {
                err.AddErrorMessage("SG-8018 series supports temperature range from -40 degC to +105 degC.");
                error_number++;
            }

            // Checks the table only when no earlier error was found, so UNDEFINED never reaches
            // the dictionary indexer and no duplicate messages are added.
            if (error_number == 0 &&
                !TemperatureToleranceCombination[this.Temperature].Contains(this.FreqTolerance))
            {
                err.AddErrorMessage("Error: This frequency tolerance is unavailable for current temperature range setting.");
            }
        }

        /// <summary>
        /// Unlike the tolerance check, this runs even when earlier errors were found. Example:
        /// package CB with temperature m40p125 fails, because m40p125 appears only in the
        /// CG_AUTOMOTIVE and CJ_AUTOMOTIVE entries.
        /// </summary>
        private void CheckPKGTemperature(ref ErrorWarning err)
        {
            // The indexer throws KeyNotFoundException for a PKG without an entry, including
            // UNDEFINED.
            if (!PKGTemperatureCombination[this.PKG].Contains(this.Temperature))
            {
                err.AddErrorMessage("Error: This Operating Temperature is unavailable for current package");
            }
        }

        private void CheckRiseFallTime(ref ErrorWarning err)
        {
            switch (this.RiseFallTime)
            {
                // Example: Slow at 25 MHz adds the error, while exactly 20.0 passes because the
                // comparison is strict.
                case RiseFallTime.Slow:
                    // Frequency is in MHz. Only Slow has a limit here.
                    if (OutputFrequency > 20.0)
                    {
                        err.AddErrorMessage("Error: RiseFall speed slow setting is unavailable for over 20 MHz output.");
                    }
                    break;

                default: break;
            }
        }

        private void CheckOutputFrequency(ref ErrorWarning err)
        {
            // Both bounds are inclusive: 0.67 and 170.0 pass, 0.66 fails.
            if (OutputFrequency < 0.67 || OutputFrequency > 170.0)
            {
                err.AddErrorMessage("Error: This output frequency is out of range.");
            }
        }

        private void CheckSSONFunction(ref ErrorWarning err)
        {
            // No FunctionTable letter maps to SSON, so a name parsed by this class never triggers
            // this message.
            if (this.Function == Function.SSON)
            {
                err.AddErrorMessage("SSON function is not supported");
            }
        }

        /// <summary>
        /// Compares the parsed device fields with the GUI copies. Example: Function ST with
        /// GUIFunction NC adds the NC message; UNDEFINED on either side adds no function message.
        /// </summary>
        private void CheckModelConsistency(ref ErrorWarning err)
        {
            if (this.Model != GUIModel)
            {
                err.AddErrorMessage("Model definition is not match between GUI and Blank Device");
            }
            if (this.PKG != GUIPKG)
            {
                err.AddErrorMessage("Package definition is not match between GUI and Blank Device");
            }
            // A device with OE/ST cannot be programmed as NC, and the reverse. OE and ST swap
            // freely.
            if ((this.Function == Function.OE || this.Function == Function.ST) && GUIFunction == Function.NC)
            {
                err.AddErrorMessage("This device does not support NC function");

            }
            if (this.Function == Function.NC && (GUIFunction == Function.OE || GUIFunction == Function.ST))
            {
                err.AddErrorMessage("This device does not support OE nor ST function");
            }
        }

        /// <summary>
        /// Returns true only when every parsed field is defined. Spread and modulation fields are
        /// not checked.
        /// </summary>
        private Boolean Undefined_Sign_Check()
        {
            // GUIModel, GUIFunction and Model are not checked; every parser assigns Model a fixed
            // value.
            if (this.PKG == PRONTO81.PKG.UNDEFINED ||
                this.GUIPKG == PRONTO81.PKG.UNDEFINED ||
                this.FreqTolerance == PRONTO81.FreqTolerance.UNDEFINED ||
                this.Temperature == PRONTO81.Temperature.UNDEFINED ||
                this.Function == PRONTO81.Function.UNDEFINED ||
                this.RiseFallTime == PRONTO81.RiseFallTime.UNDEFINED)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Tables for Product Name parse
        /// <summary>
        /// Keys must cover every package alternative in the regexes. "CJA" is never matched by
        /// them.
        /// </summary>
        Dictionary<String, PKG> PkgTable = new Dictionary<string, PKG>()
        {
            {"CA", PRONTO81.PKG.CA},
            {"CB", PRONTO81.PKG.CB},
            {"CE", PRONTO81.PKG.CE},
            {"CG", PRONTO81.PKG.CG},

            {"CGA", PRONTO81.PKG.CG_AUTOMOTIVE},
            {"CJ", PRONTO81.PKG.CJ},

            {"CJA",PRONTO81.PKG.CJ_AUTOMOTIVE},
        };

        /// <summary>
        /// Temperatures absent here make AllowedTolerance and the combination check throw.
        /// </summary>
        Dictionary<PRONTO81.Temperature, PRONTO81.FreqTolerance[]> TemperatureToleranceCombination = new Dictionary<PRONTO81.Temperature, FreqTolerance[]>()
        {
            {PRONTO81.Temperature.m20p70, new PRONTO81.FreqTolerance[]{PRONTO81.FreqTolerance.ppm15}},
            {PRONTO81.Temperature.m40p85, new PRONTO81.FreqTolerance[]{PRONTO81.FreqTolerance.ppm15}},

            {PRONTO81.Temperature.m40p105, new PRONTO81.FreqTolerance[]{PRONTO81.FreqTolerance.ppm20, PRONTO81.FreqTolerance.ppm50}},
            {PRONTO81.Temperature.m40p125, new PRONTO81.FreqTolerance[]{PRONTO81.FreqTolerance.ppm50, FreqTolerance.ppm100}},
        };

        /// <summary>
        /// Only the two automotive entries allow m40p125. The CE_AMUSE and CG_AMUSE entries have no
        /// PkgTable code, so a parsed name never reaches them.
        /// </summary>
        Dictionary<PRONTO81.PKG, PRONTO81.Temperature[]> PKGTemperatureCombination = new Dictionary<PKG, Temperature[]>()
        {
            {PRONTO81.PKG.CA, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, PRONTO81.Temperature.m40p85, PRONTO81.Temperature.m40p105 }},
            {PRONTO81.PKG.CB, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CE, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CE_AMUSE, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CG, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CG_AMUSE, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CG_AUTOMOTIVE, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105, Temperature.m40p125 }},
            {PRONTO81.PKG.CJ, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, Temperature.m40p85, Temperature.m40p105 }},
            {PRONTO81.PKG.CJ_AUTOMOTIVE, new PRONTO81.Temperature[]{PRONTO81.Temperature.m20p70, PRONTO81.Temperature.m40p85, Temperature.m40p105, Temperature.m40p125}},
        };

        /// <summary>
        /// Keys are the three characters of the 9101 spread group; unlisted codes parse as
        /// UNDEFINED.
        /// </summary>
        Dictionary<String, SPREAD_TYPE> SpreadTable = new Dictionary<String, SPREAD_TYPE>()
        {
            {"C0D", SPREAD_TYPE.CENTER_0D},
            {"C0C", SPREAD_TYPE.CENTER_0C},
            {"C0B", SPREAD_TYPE.CENTER_0B},
            {"C0A", SPREAD_TYPE.CENTER_0A},
            {"C02", SPREAD_TYPE.CENTER_02},
            {"C05", SPREAD_TYPE.CENTER_05},
            {"C07", SPREAD_TYPE.CENTER_07},
            {"C10", SPREAD_TYPE.CENTER_10},
            {"C15", SPREAD_TYPE.CENTER_15},
            {"C20", SPREAD_TYPE.CENTER_20},
            {"C25", SPREAD_TYPE.CENTER_25},
            {"C30", SPREAD_TYPE.CENTER_30},

            {"D0C", SPREAD_TYPE.DOWN_0C},
            {"D0A", SPREAD_TYPE.DOWN_0A},
            {"D03", SPREAD_TYPE.DOWN_03},
            {"D04", SPREAD_TYPE.DOWN_04},
            {"D05", SPREAD_TYPE.DOWN_05},
            {"D10", SPREAD_TYPE.DOWN_10},
            {"D15", SPREAD_TYPE.DOWN_15},
            {"D20", SPREAD_TYPE.DOWN_20},
            {"D30", SPREAD_TYPE.DOWN_30},
            {"D40", SPREAD_TYPE.DOWN_40},
            {"D50", SPREAD_TYPE.DOWN_50},
            {"D60", SPREAD_TYPE.DOWN_60},
        };

        /// <summary>
        /// Letters outside A to D parse as UNDEFINED, which makes SetProductName9101 return false.
        /// </summary>
        Dictionary<String, MODULATION_FREQUENCY> ModulationRateTable = new Dictionary<String, MODULATION_FREQUENCY>()
        {
            {"A", PRONTO81.MODULATION_FREQUENCY.RATE25p4k},
            {"B", PRONTO81.MODULATION_FREQUENCY.RATE12p7k},
            {"C", PRONTO81.MODULATION_FREQUENCY.RATE8p5k},
            {"D", PRONTO81.MODULATION_FREQUENCY.RATE6p3k},
        };

        /// <summary>
        /// Only A to C are known profiles; any other letter parses as UNDEFINED and fails the 9101
        /// parse.
        /// </summary>
        Dictionary<String, MODULATION_PROFILE> ModulationProfileTable = new Dictionary<String, MODULATION_PROFILE>()
        {
            {"A", PRONTO81.MODULATION_PROFILE.HERSHEY_KISS},
            {"B", PRONTO81.MODULATION_PROFILE.SINE},
            {"C", PRONTO81.MODULATION_PROFILE.TRIANGLE},
        };



        Dictionary<String, PRONTO81.RiseFallTime> RisefallTable = new Dictionary<string, RiseFallTime>()
        {
            {"A",PRONTO81.RiseFallTime.Default},
            {"B",PRONTO81.RiseFallTime.Fast},
            {"C",PRONTO81.RiseFallTime.Slow},
            
            {"D",PRONTO81.RiseFallTime.D},
            {"E",PRONTO81.RiseFallTime.E},
            {"F",PRONTO81.RiseFallTime.F},
            {"G",PRONTO81.RiseFallTime.G},
            {"H",PRONTO81.RiseFallTime.H},
            {"J",PRONTO81.RiseFallTime.J},


        };

        /// <summary>
        /// Shared with 8018, where the letter must be J to pass the 50 ppm check.
        /// </summary>
        Dictionary<String, PRONTO81.FreqTolerance> FreqToleranceTable = new Dictionary<String, FreqTolerance>()
        {
            {"B",PRONTO81.FreqTolerance.ppm15},
            {"C",PRONTO81.FreqTolerance.ppm20},
            {"J",PRONTO81.FreqTolerance.ppm50},
            {"L",PRONTO81.FreqTolerance.ppm100},
        };

        /// <summary>
        /// Letters are read per position, so J here means m40p125, while J in the tolerance
        /// position means ppm50 through FreqToleranceTable.
        /// </summary>
        Dictionary<String, PRONTO81.Temperature> TemperatureTable = new Dictionary<String, Temperature>()
        {
            {"B", PRONTO81.Temperature.m20p70},
            {"G", PRONTO81.Temperature.m40p85},
            {"H", PRONTO81.Temperature.m40p105},
            {"J", PRONTO81.Temperature.m40p125},
        };

        /// <summary>
        /// Read from the third 8101 letter, the third 8018 letter or the first 9101 letter.
        /// </summary>
        Dictionary<String, PRONTO81.Function> FunctionTable = new Dictionary<String, Function>()
        {
            {"P",PRONTO81.Function.OE},
            {"S",PRONTO81.Function.ST},
            {"N",PRONTO81.Function.NC},
        };
        #endregion
    }

}
