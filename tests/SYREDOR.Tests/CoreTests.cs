using System.Linq;
using SYREDOR.Devices.Structures;
using SYREDOR.Devices.Structures.Attributes;
using Unicon.Common.Connection;
using Xunit;

namespace SYREDOR.Tests
{
    public class CoreTests
    {
        private class Inner : StructBase
        {
            [Layout(0)] public ushort A;
            [Layout(1, Count = 2)] public ushort[] B;
        }

        private class Outer : StructBase
        {
            [Layout(2)] public int Big;
            [Layout(0)] public ushort First;
            [Layout(1)] public Inner Nested;
        }

        [Fact]
        public void StructRoundTripKeepsWordsInLayoutOrder()
        {
            ushort[] image = { 1, 2, 3, 4, 0x5678, 0x1234 };
            var s = new Outer();
            s.InitStruct(image.TOBYTES(false));
            Assert.Equal(1, s.First);
            Assert.Equal(3, s.Nested.B[0]);
            Assert.Equal(0x12345678, s.Big);
            Assert.Equal(image, s.GetValues());
            Assert.Equal(image, s.Clone<Outer>().GetValues());
        }
    }
}
