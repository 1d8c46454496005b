// Stand-in of the Android host: Java.IO.File, Java.Math.BigDecimal and Java.Util.Currency.
namespace Java.IO
{
    public class File : Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public File(File parent, string child)
            : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }
    }
}

namespace Java.Math
{
    public class BigDecimal : Lang.Object
    {
        public BigDecimal(double value)
        {
            // The cast to decimal rounds the double. Java's BigDecimal(double) keeps its exact
            // binary value, so 0.1 gives a long expansion there.
            Value = (decimal)value;
        }

        public decimal Value { get; }

        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Java.Util
{
    public class Currency : Lang.Object
    {
        Currency(string currencyCode)
        {
            CurrencyCode = currencyCode;
        }

        public string CurrencyCode { get; }

        public static Currency GetInstance(string currencyCode) => new Currency(currencyCode);
    }
}
