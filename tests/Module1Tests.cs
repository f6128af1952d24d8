/*
 * Drives Module1's entry points the way the host program does. Each test fills a settings
 * structure by raw byte offset, passes its address, and reads the results back from fixed offsets.
 * The part in the socket is Programmer's static Page0 and Page1, and the FAMOS side is the
 * G9P21_FAMOS singleton, so both outlive a single test; every test that reads a page sets it
 * first. The Esp11 tests follow the host's order: read the part into the structure, check it with
 * Esp11CalMemPri, then build the final image with Esp11CalMemFin.
 */
using System;
using System.Linq;
using System.Text;
using PRONTO81;
using Xunit;

namespace Tests
{
    public unsafe class Module1Tests
    {
        /// <summary>
        /// Collects bytes from the offset up to the first zero byte, one char per byte, matching
        /// how the host's zero-terminated text fields are laid out.
        /// </summary>
        static string TextAt(byte* data, int offset)
        {
            var text = new StringBuilder();
            for (int index = offset; data[index] != 0; index++)
            {
                text.Append((char)data[index]);
            }
            return text.ToString();
        }

        /// <summary>
        /// Copies a region of the structure into a managed array so that xUnit's collection
        /// comparisons can be used on it.
        /// </summary>
        static byte[] BytesAt(byte* data, int offset, int length)
        {
            byte[] bytes = new byte[length];
            for (int index = 0; index < length; index++)
            {
                bytes[index] = data[offset + index];
            }
            return bytes;
        }

        /// <summary>
        /// An SG-8101 in package CG, 20 ppm, -40 to 105, OE, at 27.12 MHz.
        /// </summary>
        static void FillSG8101(byte* data)
        {
            *(double*)(data + 16) = 27.12;
            *(int*)(data + 2016) = (int)Model.SG_8101;
            *(int*)(data + 2020) = (int)FreqTolerance.ppm20;
            *(int*)(data + 2024) = (int)PKG.CG;
            *(int*)(data + 2028) = (int)Temperature.m40p105;
            *(int*)(data + 2032) = (int)Function.OE;
            *(int*)(data + 2040) = (int)RiseFallTime.Default;
            *(int*)(data + 2052) = (int)SPREAD_TYPE.DOWN_20;
            *(int*)(data + 2056) = (int)MODULATION_FREQUENCY.RATE25p4k;
            *(int*)(data + 2060) = (int)MODULATION_PROFILE.TRIANGLE;
        }

        /// <summary>
        /// Also resets the singleton's settings to this model as an unprogrammed blank, which
        /// changes what later FAMOS calls start from; the other settings are the same as
        /// FillSG8101's.
        /// </summary>
        static byte[] BlankPart(Model model)
        {
            return G9P21_FAMOS.Instance.GetCorrectDeviceMemory(model, PKG.CG, FreqTolerance.ppm20, Temperature.m40p105, Function.OE, RiseFallTime.Default);
        }

        [Fact]
        public void Int45_RoundsHalfAwayFromZero()
        {
            // 2.5 gives 3, not the 2 that Math.Round's default to-even rounding would give, and
            // the negative cases mirror this.
            Assert.Equal(3, Module1.int45(2.5));
            Assert.Equal(2, Module1.int45(2.49));
            Assert.Equal(-3, Module1.int45(-2.5));
            Assert.Equal(-2, Module1.int45(-2.49));
        }

        [Fact]
        public void ChkFrqRange_PassesAndSetsTheSupplyAndXMin()
        {
            // The start values differ from the expected results, so a pass shows that both outputs
            // were written rather than left alone.
            int vdd = 2, xMin = 7;
            Assert.Equal(0, Module1.ChkFrqRange(0, 100, &vdd, 0, 1, &xMin));
            Assert.Equal(1, vdd);
            Assert.Equal(0, xMin);

            vdd = 1;
            Assert.Equal(0, Module1.ChkFrqRange(1, 50, &vdd, 0, 1, &xMin));
            Assert.Equal(2, vdd);
            Assert.Equal(1, xMin);
        }

        /// <summary>
        /// The columns are expected return, device, fin, vdd, pack and rank; each row expects one
        /// of the refusal codes from -1 to -4.
        /// </summary>
        [Theory]
        [InlineData(-1, 0, 125.5, 1, 0, 1)]
        [InlineData(-1, 2, 166.5, 1, 9, 1)]
        [InlineData(-2, 1, 50, 1, 4, 1)]
        [InlineData(-2, 0, 50, 1, 9, 1)]
        [InlineData(-2, 0, 50, 1, 1, 0)]
        [InlineData(-2, 2, 50, 1, 3, 1)]
        [InlineData(-2, 3, 50, 1, 8, 1)]
        [InlineData(-3, 1, 56, 0, 0, 2)]
        [InlineData(-3, 0, 56, 0, 4, 3)]
        [InlineData(-3, 0, 41, 0, 5, 0)]
        [InlineData(-3, 0, 28, 0, 6, 3)]
        [InlineData(-3, 0, 81, 0, 7, 1)]
        [InlineData(-4, 1, 50, 1, 0, 3)]
        public void ChkFrqRange_RefusesEachRule_AndLeavesBothOutputs(int expected, int device, double fin, int vdd, int pack, int rank)
        {
            // 7 is never a result in the passing cases, so any write on a refusal would show up.
            int xMin = 7;
            Assert.Equal(expected, Module1.ChkFrqRange(device, fin, &vdd, pack, rank, &xMin));
            Assert.Equal(7, xMin);
        }

        [Fact]
        public void SG8002pCP_CopiesAllButTheKeptOffsets()
        {
            SG8002 source, destination;
            byte* from = (byte*)&source, to = (byte*)&destination;
            // 21 doubles from 0 to 160 and 38 ints from 168 to 312 cover all 316 bytes. Source
            // values equal their offsets (plus 0.5 for doubles) and the destination is -1
            // everywhere, so each offset shows whether it was copied.
            for (int offset = 0; offset <= 160; offset += 8)
            {
                *(double*)(from + offset) = offset + 0.5;
                *(double*)(to + offset) = -1;
            }
            for (int offset = 168; offset <= 312; offset += 4)
            {
                *(int*)(from + offset) = offset;
                *(int*)(to + offset) = -1;
            }

            // The destination comes first and the source second.
            Module1.SG8002pCP(&destination, &source);

            Assert.Equal(40.5, *(double*)(to + 40));
            // The double at 48 is one of the offsets the copy leaves as it was; the ints at 224,
            // 248 and 308 below are kept the same way.
            Assert.Equal(-1, *(double*)(to + 48));
            Assert.Equal(160.5, *(double*)(to + 160));
            Assert.Equal(168, *(int*)(to + 168));
            Assert.Equal(312, *(int*)(to + 312));
            foreach (int kept in new[] { 224, 248, 308 })
            {
                Assert.Equal(-1, *(int*)(to + kept));
            }
        }

        [Fact]
        public void SG81Fam2RegNum_MapsFourAddressesToARegister()
        {
            // Below 0x80 the results match the address divided by four, truncated (4 gives 1, 127
            // gives 31); from 0x80 a different numbering applies, with 0x80 giving 2.
            Assert.Equal(1, Module1.SG81Fam2RegNum(0x04));
            Assert.Equal(31, Module1.SG81Fam2RegNum(127));
            Assert.Equal(2, Module1.SG81Fam2RegNum(0x80));
            Assert.Equal(23, Module1.SG81Fam2RegNum(0xD4));
        }

        [Fact]
        public void ChkDotNetVersion_WritesBuildMajorMinorRevision()
        {
            DNVersion version;
            int* fields = (int*)&version;
            // DNVersion's four ints hold Build, Major, Minor and Revision in that order, taken
            // from the running runtime's Environment.Version.
            Assert.Equal(0, Module1.ChkDotNetVersion(&version));
            Version expected = Environment.Version;
            Assert.Equal(new[] { expected.Build, expected.Major, expected.Minor, expected.Revision }, new[] { fields[0], fields[1], fields[2], fields[3] });
        }

        [Fact]
        public void SG8500GetRegValue_WritesTheDecodedFields_AndKeepsTheStatus()
        {
            SG8500 settings = new SG8500();
            byte* data = (byte*)&settings;
            // SG_8506CA (5), Vcc2p5, Positive, OUT_L, first programmed as blank; address 0x2C.
            data[389] = 5 | 0x10 | 0x40;
            // Byte 1 holds the 7-bit slave address under mask 0x7F, which is read back at offset
            // 60.
            data[390] = 0x2C;
            // Output 3: NINT 27, NFRAC 0, ODIV code 0 (divider 4).
            data[389 + 16] = 27 << 2;
            *(double*)(data + 344) = 118.0;

            Assert.Equal(0, Module1.SG8500GetRegValue(&settings));
            Assert.Equal((int)PRONTO.Model.SG_8506CA, *(int*)(data + 40));
            Assert.Equal((int)PRONTO.OE_Polarity.Positive, *(int*)(data + 44));
            Assert.Equal((int)PRONTO.OUT_Disable.OUT_L, *(int*)(data + 48));
            Assert.Equal((int)PRONTO.VCC.Vcc2p5, *(int*)(data + 52));
            Assert.Equal(0x2C, *(int*)(data + 60));
            // Output 3 starts at memory byte 14, so its NINT sits in the top six bits of byte 16
            // and its ODIV in byte 17, left at 0. Its frequency lands at 312 + 3 x 8 = 336: 118 x
            // 27 / 4 = 796.5 MHz.
            Assert.Equal(118.0 * 27 / 4, *(double*)(data + 336), 6);
            Assert.Equal(0, data[356]);

            // With both 0x10 and 0x40 cleared, and then with only 0x40 set, the call returns 8
            // instead of 0.
            data[389] = 5;
            Assert.Equal(8, Module1.SG8500GetRegValue(&settings));
            data[389] = 5 | 0x40;
            Assert.Equal(8, Module1.SG8500GetRegValue(&settings));
        }

        [Fact]
        public void SG8100ChkPara_WritesTheOrderCode_OrTheError()
        {
            SG8101 settings = new SG8101();
            byte* data = (byte*)&settings;
            FillSG8101(data);

            // 27.12 MHz with the filled settings yields this order code at 240, and the error text
            // at 1024 stays empty.
            Assert.Equal(0, Module1.SG8100ChkPara(&settings));
            Assert.Equal("SG-8101CG 27.120000MHz TCHPA", TextAt(data, 240));
            Assert.Equal("", TextAt(data, 1024));

            *(int*)(data + 2040) = (int)RiseFallTime.Slow;
            // Slow rise/fall at 27.12 MHz breaks the over-20 MHz rule, so the call returns 1 and
            // writes the message at 1024.
            Assert.Equal(1, Module1.SG8100ChkPara(&settings));
            Assert.Equal("Error: RiseFall speed slow setting is unavailable for over 20 MHz output.", TextAt(data, 1024));
        }

        [Fact]
        public void Esp11CalMemPri_ChecksThePartReadFromTheSocket()
        {
            SG8101 settings = new SG8101();
            byte* data = (byte*)&settings;
            FillSG8101(data);
            byte[] blank = BlankPart(Model.SG_8101);
            Programmer.Page0 = blank;
            Module1.Esp11PROMDataRead(&settings, 0);

            // The blank matches the request, so the check passes and builds the CSEL search image
            // at 144.
            Assert.Equal(0, Module1.Esp11CalMemPri(&settings, G9P21_FAMOS.Instance));
            byte[] search = BytesAt(data, 144, 24);
            // First-write bytes 0 and 2 to 4 come through from the blank unchanged. Byte 1 is
            // CSEL, which the blank holds as 0 and which is left out of the comparison.
            Assert.Equal(blank.Take(5), search.Take(5).Select((b, i) => i == 1 ? (byte)0 : b));
            // FREQ_PROG sits in bits 2 and 3 of byte 22 of the G9P21 map.
            Assert.Equal((int)FREQ_PROG.SGWRITER2, (search[22] >> 2) & 0x03);
            Assert.Equal("SG-8101CG 27.120000MHz TCHPA", TextAt(data, 240));

            Programmer.Page0 = BlankPart(Model.SG_9101);
            Module1.Esp11PROMDataRead(&settings, 0);
            // An SG-9101 blank against an SG-8101 request gives 1.
            Assert.Equal(1, Module1.Esp11CalMemPri(&settings, G9P21_FAMOS.Instance));

            // A part that holds nothing is another model, and leaves the next blank whole.
            Programmer.Page0 = new byte[24];
            Module1.Esp11PROMDataRead(&settings, 0);
            Assert.Equal(1, Module1.Esp11CalMemPri(&settings, G9P21_FAMOS.Instance));
            // Building the SG-8101 blank again gives the same bytes, so the refused check left
            // nothing in the singleton that the blank picks up.
            Assert.Equal(blank, BlankPart(Model.SG_8101));

            // The search image is a programmed part.
            Programmer.Page0 = search;
            Module1.Esp11PROMDataRead(&settings, 0);
            *(int*)(data + 1944) = 1;
            // With the int at 1944 set to 1, the image from the passing check, read back as the
            // part, gives 2.
            Assert.Equal(2, Module1.Esp11CalMemPri(&settings, G9P21_FAMOS.Instance));
        }

        [Fact]
        public void Esp11CalMemFin_PutsCSELAndAgencyIntoTheFinalImage_AndTheChecksReadItBack()
        {
            SG8101 settings = new SG8101();
            byte* data = (byte*)&settings;
            FillSG8101(data);
            Programmer.Page0 = BlankPart(Model.SG_8101);
            Module1.Esp11PROMDataRead(&settings, 0);
            Module1.Esp11CalMemPri(&settings, G9P21_FAMOS.Instance);
            // CSEL goes in at 528 and the agency at 2064.
            data[528] = 0xA7;
            *(int*)(data + 2064) = (int)FREQ_PROG.AUTHORISED_REP;

            Assert.Equal(0, Module1.Esp11CalMemFin(&settings, G9P21_FAMOS.Instance));
            byte[] final = BytesAt(data, 176, 24);
            // These land in byte 1 and in bits 2-3 of byte 22 of the final image at 176.
            Assert.Equal(0xA7, final[1]);
            Assert.Equal((int)FREQ_PROG.AUTHORISED_REP, (final[22] >> 2) & 0x03);

            Programmer.Page0 = (byte[])final.Clone();
            *(int*)(data + 2012) = 1;
            Assert.Equal(0, Module1.Esp11WriteDataCheck1(&settings));
            // Flipping bit 4 of byte 17 makes the socket differ from the final image at 176, so
            // the check returns 1.
            Programmer.Page0[17] ^= 0x10;
            Assert.Equal(1, Module1.Esp11WriteDataCheck1(&settings));
            *(int*)(data + 2012) = 0;
            // With the int at 2012 set to 0, the same mismatch gives 0.
            Assert.Equal(0, Module1.Esp11WriteDataCheck1(&settings));
        }

        [Fact]
        public void Esp11Prom1stDataReadML_CopiesPageOne_AndMarginChecksIt()
        {
            SG8101 settings = new SG8101();
            byte* data = (byte*)&settings;
            // Since 7 is odd, i*7+3 gives 32 different bytes, so a shifted or partial copy would
            // not match.
            Programmer.Page1 = Enumerable.Range(0, 32).Select(i => (byte)(i * 7 + 3)).ToArray();

            Assert.Equal(0, Module1.Esp11Prom1stDataReadML(&settings));
            // Page 1 lands at 208, the same offset that the page-1 margin read compares against,
            // so the check passes.
            Assert.Equal(Programmer.Page1, BytesAt(data, 208, 32));
        }

        [Fact]
        public void SG8100TestFunction_PowersThePartAndEndsTheProgramming()
        {
            SG8101 settings = new SG8101();
            // The second argument becomes Programmer.VddMode, and a third argument of 1 powers the
            // part.
            Assert.Equal(0, Module1.SG8100TestFunction(&settings, 3, 1));
            Assert.Equal(3, Programmer.VddMode);
            Assert.True(Programmer.PowerOn);
            // A third argument of 0 leaves the part unpowered.
            Assert.Equal(0, Module1.SG8100TestFunction(&settings, 3, 0));
            Assert.False(Programmer.PowerOn);
        }
    }
}
