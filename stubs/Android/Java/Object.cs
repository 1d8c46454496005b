// Stand-in of the Android host: Java.Lang base types.
namespace Java.Lang
{
    public class Object : System.IDisposable
    {
        /// <summary>
        /// Releases nothing, unlike Xamarin's Java.Lang.Object, which frees its Java peer.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }

    public interface ICharSequence
    {
    }

    public class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}
