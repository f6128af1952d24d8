/*
 * Tests for the G9P21_FAMOS singleton. Each test loads a device image with Memory2RegValue, runs a
 * CSEL search request, and for programming also sets agency and CSEL before reading the final
 * image with GetMemory4SGWriterII. The decoded model, product name, spec file, divider bytes and
 * ErrorWarning lists are then checked against the request. All calls share the singleton's
 * register and error state, so each test loads its own image before searching. The current culture
 * is switched to de-DE for each test and restored afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using PRONTO81;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tests run where the decimal separator is a comma, as the host program may.
    /// </summary>
    public class Pronto81Tests : IDisposable
    {
        /// <summary>
        /// One shared instance whose registers and errors carry over from call to call and from
        /// test to test, which is why parallel test runs are disabled for the assembly.
        /// </summary>
        static readonly G9P21_FAMOS famos = G9P21_FAMOS.Instance;
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the culture in force
        /// before the switch to de-DE, ready for Dispose to restore.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.CurrentCulture;

        public Pronto81Tests()
        {
            // de-DE formats decimals with a comma, so any culture-dependent formatting in the
            // library would show up in the names and spec lines, which the tests expect with a
            // dot.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        }

        public void Dispose()
        {
            CultureInfo.CurrentCulture = culture;
        }
        // One step of NFRAC at a 26 MHz reference and the smallest divider of 2.
        const double Step = 26.0 / (1 << 20);

        /// <summary>
        /// Image of a blank CG part with the OE function and default rise/fall time, for the given
        /// model, tolerance and temperature.
        /// </summary>
        static byte[] Blank(Model model, FreqTolerance tolerance, Temperature temperature)
        {
            return famos.GetCorrectDeviceMemory(model, PKG.CG, tolerance, temperature, Function.OE, RiseFallTime.Default);
        }

        /// <summary>
        /// Errors of the request land in famos.ErrorWarning; the returned image is not used by any
        /// caller in this file.
        /// </summary>
        static byte[] Search(Model model, FreqTolerance tolerance, Temperature temperature, RiseFallTime riseFallTime, double frequency, SPREAD_TYPE spreadType)
        {
            return famos.GetMemory4CSELSearchGUI(model, PKG.CG, false, tolerance, temperature, Function.OE, riseFallTime, frequency,
                spreadType, MODULATION_FREQUENCY.RATE25p4k, MODULATION_PROFILE.TRIANGLE);
        }

        /// <summary>
        /// Programs a blank part as the host does and reads the final image back.
        /// </summary>
        static byte[] Program(Model model, FreqTolerance tolerance, Temperature temperature, double frequency, SPREAD_TYPE spreadType, uint csel, FREQ_PROG agency)
        {
            // Order matters: the search is checked against the loaded blank's model (see the last
            // test), and the agency and CSEL must be set before the final image is built.
            famos.Memory2RegValue(Blank(model, tolerance, temperature));
            Search(model, tolerance, temperature, RiseFallTime.Default, frequency, spreadType);
            famos.SetAgency((uint)agency);
            famos.RegisterCSEL(csel);
            byte[] final = famos.GetMemory4SGWriterII();
            // Reloading the final image makes later DecodeDUTModel and GetProductName calls read
            // what was actually written.
            Assert.True(famos.Memory2RegValue(final));
            return final;
        }

        static double FrequencyOf(string productName)
        {
            // Takes the number between a space and "MHz", e.g. "SG-8101CG 27.120000MHz TCHPA"
            // gives 27.12; a name without a decimal point gives an empty group, and the parse then
            // throws.
            return double.Parse(Regex.Match(productName, @" (\d+\.\d+)MHz").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ProgramsAnSG8101()
        {
            byte[] blank = Blank(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105);
            // These bytes are filled only by programming; they include the CSEL byte 1, the
            // divider bytes 5 to 8 decoded in the spread test, and the agency byte 22.
            foreach (int index in new[] { 1, 5, 6, 7, 8, 9, 10, 11, 16, 17, 18, 19, 20, 21, 22, 23 })
            {
                Assert.Equal(0, blank[index]);
            }
            Assert.True(famos.Memory2RegValue(blank));
            Assert.Equal(Model.SG_8101, famos.DecodeDUTModel());
            // A blank reports itself ready for the second write, and the programmed image below no
            // longer does.
            Assert.True(famos.IsBlank4SecondWrite());

            byte[] final = Program(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, 27.12, SPREAD_TYPE.CENTER_02, 0x5A, FREQ_PROG.MIVOLIX_DOG);

            Assert.False(famos.IsBlank4SecondWrite());
            Assert.Equal(Model.SG_8101, famos.DecodeDUTModel());
            Assert.Equal(0x5A, final[1]);
            // The agency code sits in bits 2 and 3 of byte 22.
            Assert.Equal((int)FREQ_PROG.MIVOLIX_DOG, (final[22] >> 2) & 0x03);
            // The first write stays as the blank part holds it.
            Assert.Equal(blank[0], final[0]);
            // Byte 1 is skipped because the CSEL is written there.
            Assert.Equal(blank.Skip(2).Take(3), final.Skip(2).Take(3));
            string name = famos.GetProductName();
            Assert.StartsWith("SG-8101CG ", name);
            Assert.EndsWith("MHz TCHPA", name);
            // The name shows the synthesized frequency, which may differ from the request by up to
            // one NFRAC step.
            Assert.InRange(FrequencyOf(name), 27.12 - Step, 27.12 + Step);
        }

        [Theory]
        [InlineData(SPREAD_TYPE.DOWN_20, "D20PHACA", 0.01, true)]
        [InlineData(SPREAD_TYPE.CENTER_15, "C15PHACA", 0.015, false)]
        public void ProgramsAnSG9101WithItsSpread(SPREAD_TYPE spreadType, string suffix, double width, bool isDownSpread)
        {
            byte[] final = Program(Model.SG_9101, FreqTolerance.ppm20, Temperature.m40p105, 24.0, spreadType, 0x21, FREQ_PROG.SGWRITER2);

            Assert.Equal(Model.SG_9101, famos.DecodeDUTModel());
            string name = famos.GetProductName();
            Assert.EndsWith("MHz " + suffix, name);
            Assert.InRange(FrequencyOf(name), 24.0 - Step, 24.0 + Step);
            // The dividers in the image sit half the TRIANGLE depth (factor 0.97) below the
            // frequency that the spread starts from.
            Assert.Equal(isDownSpread ? 1 : 0, final[16] & 0x01);
            // NINT is the low nibble of byte 8 plus 6, and NFRAC is a 19-bit fraction taken from
            // bytes 5 and 6 and the low 3 bits of byte 7, divided by 2^19.
            double n = (final[8] & 0x0F) + 6 + (final[5] | final[6] << 8 | (final[7] & 0x07) << 16) / 524288.0;
            // The divider code in bits 3 to 5 of byte 7 gives 2 << code, so code 0 divides by 2
            // and code 3 by 16.
            double written = 26.0 * n / (2 << ((final[7] >> 3) & 0x07));
            // For DOWN_20: 24 × 0.99 × (1 − 0.005 × 0.97) ≈ 23.6448 MHz; for CENTER_15: 24 × (1 −
            // 0.0075 × 0.97) ≈ 23.8254 MHz.
            double expected = 24.0 * (isDownSpread ? 1 - width : 1) * (1 - width / 2 * 0.97);
            // Allows 20 ppm either way for the quantized dividers.
            Assert.InRange(written, expected * (1 - 2e-5), expected * (1 + 2e-5));
        }

        [Fact]
        public void GetProductName_GivesTheRequestAfterASearch_AndNothingForAnUnprogrammedPart()
        {
            byte[] blank = Blank(Model.SG_8018, FreqTolerance.ppm50, Temperature.m40p105);
            famos.Memory2RegValue(blank);
            // A blank part yields only the model and package, with a trailing space and no
            // frequency.
            Assert.Equal("SG-8018CG ", famos.GetProductName());

            famos.GetMemory4CSELSearchGUI(Model.SG_8018, PKG.CG, false, FreqTolerance.ppm50, Temperature.m40p105, Function.ST,
                RiseFallTime.Fast, 50.0, SPREAD_TYPE.CENTER_02, MODULATION_FREQUENCY.RATE25p4k, MODULATION_PROFILE.TRIANGLE);
            Assert.Equal(0, famos.ErrorWarning.CountError);
            // The blank part reads as OE, and the ST request makes it ST.
            Assert.Equal("SG-8018CG 50.000000MHz TJHSB", famos.GetProductName());

            // Clearing bits 4 and 5 of byte 0 is enough for the image to decode as NO_PROGRAM.
            blank[0] &= 0xCF;
            famos.Memory2RegValue(blank);
            Assert.Equal(Model.NO_PROGRAM, famos.DecodeDUTModel());
            Assert.Equal("", famos.GetProductName());
        }

        [Fact]
        public void GetSpecFile_ListsThePart_OrOnlyThePendingErrors()
        {
            byte[] final = Program(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, 27.12, SPREAD_TYPE.CENTER_02, 0x5A, FREQ_PROG.SGWRITER2);
            // StringSplitOptions.None keeps empty lines, which the checks below ignore.
            string[] lines = famos.GetSpecFile("X1234").Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Contains("SpecNo,X1234", lines);
            Assert.Contains("Model,SG-8101", lines);
            Assert.Contains("StopFunction,OE", lines);
            Assert.InRange(double.Parse(lines.Single(line => line.StartsWith("OutputFreq,")).Split(',')[1], CultureInfo.InvariantCulture), 27.12 - Step, 27.12 + Step);
            // The 24 addresses map one-to-one to the 24 bytes of the final image: 00 and 04, then
            // 80 to D4 in steps of 4.
            string[] address = { "00", "04", "80", "84", "88", "8C", "90", "94", "98", "9C", "A0", "A4",
                "A8", "AC", "B0", "B4", "B8", "BC", "C0", "C4", "C8", "CC", "D0", "D4" };
            // Each line must read "FAMOS,<address>,<byte as two uppercase hex digits>", in image
            // order.
            Assert.Equal(address.Select((a, i) => string.Format("FAMOS,{0},{1:X2}", a, final[i])), lines.Where(line => line.StartsWith("FAMOS,")));

            // A slow rise/fall request above 20 MHz fails, and the spec file then carries only the
            // error block.
            Search(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, RiseFallTime.Slow, 27.12, SPREAD_TYPE.CENTER_02);
            Assert.Equal("--- Error ---" + Environment.NewLine + "Error: RiseFall speed slow setting is unavailable for over 20 MHz output." + Environment.NewLine,
                famos.GetSpecFile("X1234"));
        }

        [Fact]
        public void SetProductName_ParsesEachSeries_AndRefusesAMalformedNumber()
        {
            famos.Memory2RegValue(Blank(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105));
            Search(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, RiseFallTime.Default, 27.12, SPREAD_TYPE.CENTER_02);

            // One name per series; each must round-trip unchanged through SetProductName and
            // GetProductName.
            foreach (string name in new[] { "SG-8018CJ 40.000000MHz TJHSC", "SG-8101CE 125.500000MHz TBGNB", "SG-9101CGA 8.000000MHz D20PJDBA" })
            {
                Assert.True(famos.SetProductName(name), name);
                Assert.Equal(name, famos.GetProductName());
            }
            // Neither rejected name has the six-digit fraction that the accepted names carry.
            Assert.False(famos.SetProductName("SG-8101CX 27MHz TCHPA"));
            Assert.False(famos.SetProductName("SG-8101CG 27MHz TZHPA"));
        }

        [Fact]
        public void REG_RegValue2Memory_ChangesOnlyItsOwnBits()
        {
            // One 3-bit field at bits 3 to 5 of byte 0: the value 2 becomes 0x10 under mask 0x38,
            // and 0xFF & ~0x38 | 0x10 = 0xD7.
            RangeREG reg = new RangeREG(new[] { new BitPosition(0, 0x38, 3, 0) }, 3, 7, 0);
            reg.Value = 2;
            byte[] memory = { 0xFF };
            Assert.True(reg.RegValue2Memory(ref memory));
            Assert.Equal(0xD7, memory[0]);

            // Passes only if a full 32-bit width accepts UInt32.MaxValue without throwing.
            new RangeREG(new[] { new BitPosition(0, 0xFF, 0, 0) }, 32, UInt32.MaxValue, 0).Value = UInt32.MaxValue;
        }

        [Fact]
        public void GetMemory4CSELSearchGUI_RecordsTheErrorsOfTheRequest()
        {
            famos.Memory2RegValue(Blank(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105));

            // Exactly 20 MHz is still allowed with a slow rise/fall time.
            Search(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, RiseFallTime.Slow, 20.0, SPREAD_TYPE.CENTER_02);
            Assert.Equal(0, famos.ErrorWarning.CountError);
            Search(Model.SG_8101, FreqTolerance.ppm20, Temperature.m40p105, RiseFallTime.Slow, 20.5, SPREAD_TYPE.CENTER_02);
            Assert.Equal(new[] { "Error: RiseFall speed slow setting is unavailable for over 20 MHz output." }, famos.ErrorWarning.ErrorMessage);

            // An SG_9101 request on the loaded SG_8101 blank fails on the model, and the earlier
            // rise/fall error is not kept in the list.
            Search(Model.SG_9101, FreqTolerance.ppm20, Temperature.m40p105, RiseFallTime.Default, 20.5, SPREAD_TYPE.CENTER_02);
            Assert.Equal(new[] { "Model definition is not match between GUI and Blank Device" }, famos.ErrorWarning.ErrorMessage);
        }
    }
}
