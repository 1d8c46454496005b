/*
 * Receives Kochava's initial attribution result on the Java side and passes the raw string to the
 * shared UserModel singleton. It inherits Java.Lang.Object so the Java SDK can hold it as a
 * listener.
 */
using System;
using Com.Kochava.Base;

//---------------------------------------------------------------------------------------------
namespace QuoteTest.Droid.Scripts
{
  //-------------------------------------------------------------------------------------------
  public class KochavaAttributionListener : Java.Lang.Object, IAttributionListener
  {
    //-----------------------------------------------------------------------------------------
    public void OnAttributionReceived(string attribution)
    {
      QuoteTest.Scripts.Models.UserModel.Instance.OnAttributionReceived(attribution);
    }
  }
}
