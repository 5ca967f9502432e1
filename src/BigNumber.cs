using System.Numerics;

namespace SytaTo
{
    /// <summary>
    /// A whole number of any size, formatted with .NET's numeric formats (CVipLayer: "N0").
    /// </summary>
    public class BigNumber
    {
        private readonly BigInteger _value;

        public BigNumber(long value)
        {
            _value = new BigInteger(value);
        }

        public string ToString(string format)
        {
            return _value.ToString(format);
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
