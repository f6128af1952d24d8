/*
 * Tests for the PRONTO library: G9P11_FAMOS decoding of a 32-byte memory map into model, supply,
 * OE, address and output frequencies. The PROM tests cover registers laid across several bytes,
 * width checks on values that are set, and rule errors and warnings. The assembly attribute stops
 * tests from running in parallel, because the FAMOS singletons keep state between calls.
 */
using System;
using PRONTO;
using Xunit;

// The FAMOS objects are singletons, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ProntoTests
    {
        [Fact]
        public void G9P11_FAMOS_DecodesTheMemoryMap()
        {
            byte[] memory = new byte[32];
            // SG_8504CA (4), Vcc3p3, Positive, Hi_Z, first programmed as blank.
            memory[0] = 4 | 0x08 | 0x10 | 0x20 | 0x40;
            memory[1] = 0x55;
            // Output 0: NINT 25, NFRAC 0x2ABCD, ODIV code 9 (divider 20).
            memory[2] = 0xCD; memory[3] = 0xAB; memory[4] = (25 << 2) | 0x02; memory[5] = 9;
            // Output 1: NINT 28, NFRAC 0x10000, ODIV code 4 (divider 8).
            memory[6] = 0x00; memory[7] = 0x00; memory[8] = (28 << 2) | 0x01; memory[9] = 4;
            G9P11_FAMOS famos = G9P11_FAMOS.Instance;

            Assert.True(famos.Memory2RegValue(memory));
            // Set after loading; GetOutputFrequency uses the reference frequency in force when it
            // is called.
            famos.ReferenceFrequency = 114.25;

            Assert.Equal(PRONTO.Model.SG_8504CA, famos.GetDUTModel());
            Assert.Equal(VCC.Vcc3p3, famos.GetVCC);
            Assert.Equal(OE_Polarity.Positive, famos.GetOE_Polarity);
            Assert.Equal(OUT_Disable.Hi_Z, famos.GetOUT_Disable);
            Assert.Equal(0x55u, famos.GetI2C_SlvAdrs);
            Assert.True(famos.isFstProgrammedAsBlank());
            double[] frequency = famos.GetOutputFrequency();
            // Output = reference × (NINT + NFRAC / 2^18) / divider; here 114.25 × 25.6678 / 20 ≈
            // 146.63 MHz, and output 1 is 114.25 × 28.25 / 8 ≈ 403.45 MHz.
            double expected0 = 114.25 * (25 + 0x2ABCD / 262144.0) / 20;
            double expected1 = 114.25 * (28 + 0x10000 / 262144.0) / 8;
            Assert.True(Math.Abs(frequency[0] - expected0) / expected0 < 5e-6, frequency[0].ToString());
            Assert.True(Math.Abs(frequency[1] - expected1) / expected1 < 5e-6, frequency[1].ToString());

            // Model code 0 decodes as VG7050EAN, with the first-programmed flag cleared.
            memory[0] = 0;
            famos.Memory2RegValue(memory);
            Assert.Equal(PRONTO.Model.VG7050EAN, famos.GetDUTModel());
            Assert.False(famos.isFstProgrammedAsBlank());
        }

        [Fact]
        public void PROM_ReadsAndWritesARegisterSpreadOverThreeBytes()
        {
            PROM prom = new PROM(4);
            // Each BitPosition's last argument is the bit offset in the register value, so bytes 0
            // and 1 give bits 0 to 15 and the low two bits of byte 2 give bits 16 and 17.
            Assert.True(prom.AddReg("N", new BitPosition[] {
                new BitPosition(0, 0xFF, 0, 0),
                new BitPosition(1, 0xFF, 0, 8),
                new BitPosition(2, 0x03, 0, 16) }, 18, 0x3FFFF, 0));
            Assert.True(prom.AddReg("High", new BitPosition(2, 0xFC, 2, 0), 6, 0x3F, 0));
            // Byte 4 lies outside the 4-byte PROM, so AddReg refuses it.
            Assert.False(prom.AddReg("Outside", new BitPosition(4, 0x01, 0, 0), 1, 1, 0));

            // N = 0x34 | 0x12 << 8 | (0x0E & 3) << 16 = 0x21234, and High = (0x0E & 0xFC) >> 2 =
            // 3.
            Assert.True(prom.Memory2RegValue(new byte[] { 0x34, 0x12, 0x0E, 0xFF }));
            Assert.Equal(0x21234u, prom.REGs["N"].Value);
            Assert.Equal(3u, prom.REGs["High"].Value);

            // Byte 2 then holds N's bits 16 and 17 (1) together with High's 3 << 2, which gives
            // 0x0D.
            prom.REGs["N"].Value = 0x1ABCD;
            // Byte 3 belongs to no register and reads back as zero.
            Assert.Equal(new byte[] { 0xCD, 0xAB, 0x0D, 0x00 }, prom.GetMem());

            // Into memory that holds other bits, only the register's own bits change.
            byte[] memory = { 0xFF, 0xFF, 0xFF, 0xFF };
            prom.REGs["High"].Value = 0x15;
            // 0x15 << 2 = 0x54, merged with the bits outside mask 0xFC (0x03), gives 0x57.
            Assert.True(prom.REGs["High"].RegValue2Memory(ref memory));
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0x57, 0xFF }, memory);
        }

        [Fact]
        public void BitWidthCheck_RefusesAValueOnePastTheWidth()
        {
            PROM prom = new PROM(1);
            prom.AddReg("Six", new BitPosition(0, 0x3F, 0, 0), 6, 0x3F, 0);
            prom.AddReg("One", new BitPosition(0, 0x40, 6, 0), 1, 1, 0);

            prom.REGs["Six"].Value = 63;
            // 64 needs 7 bits; the throw leaves the stored 63 unchanged.
            Assert.Throws<Exception>(() => prom.REGs["Six"].Value = 64);
            Assert.Throws<Exception>(() => prom.REGs["One"].SetNextValue(2));
            Assert.Equal(63u, prom.REGs["Six"].Value);

            prom.AddReg("ThirtyOne", new BitPosition(0, 0xFF, 0, 0), 31, 0x7FFFFFFF, 0);
            prom.AddReg("ThirtyTwo", new BitPosition(0, 0xFF, 0, 0), 32, UInt32.MaxValue, 0);
            prom.REGs["ThirtyOne"].Value = 0x7FFFFFFF;
            // 0x80000000 needs 32 bits, so only the 32-bit register takes it.
            Assert.Throws<Exception>(() => prom.REGs["ThirtyOne"].Value = 0x80000000);
            prom.REGs["ThirtyTwo"].Value = UInt32.MaxValue;
        }

        [Fact]
        public void PROM_ErrorWarning_ReportsEachKindOfRuleBroken()
        {
            PROM prom = new PROM(2);
            // The three overloads give an allowed single value (5), an allowed list (1 or 3) and a
            // range whose maximum is 20 and minimum is 10.
            prom.AddReg("Single", new BitPosition(0, 0x0F, 0, 0), 4, 5u);
            prom.AddReg("List", new BitPosition(0, 0xF0, 4, 0), 4, new UInt32[] { 1, 3 });
            prom.AddReg("Range", new BitPosition(1, 0xFF, 0, 0), 8, 20, 10);

            prom.Memory2RegValue(new byte[] { 0x35, 15 });
            Assert.Equal(0, prom.ErrorWarning.CountError);

            // 0x24 decodes as Single 4 and List 2, and byte 1 gives Range 21, so all three break
            // their rules.
            prom.Memory2RegValue(new byte[] { 0x24, 21 });
            // Setting OperationMode prefixes the message with the condition, and RuleLevel.Warning
            // moves Range's message to the warnings; both take effect when ErrorWarning is read
            // after loading.
            prom.REGs["List"].OperationMode = "Fast";
            prom.REGs["Range"].RuleLevel = RuleLevel.Warning;
            ErrorWarning errorWarning = prom.ErrorWarning;
            Assert.Equal(new[] {
                "Error: Register Single is set as 4",
                "Error: Condition = Fast, Register List is set as 2" }, errorWarning.ErrorMessage);
            Assert.Equal(new[] { "Warning: Register Range is set as 21" }, errorWarning.WarningMessage);

            // The RuleLevel set above still holds, so Range 9, below its minimum of 10, is
            // reported as a warning.
            prom.Memory2RegValue(new byte[] { 0x35, 9 });
            prom.REGs["Range"].OperationMode = "Slow";
            Assert.Equal(new[] { "Warning: Condition = Slow, Register Range is set as 9" }, prom.ErrorWarning.WarningMessage);
        }
    }
}
