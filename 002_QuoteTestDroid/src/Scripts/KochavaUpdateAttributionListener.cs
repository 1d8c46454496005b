/*
 * Receives Kochava attribution updates and sends them through the same
 * UserModel.OnAttributionReceived method as initial results. The model therefore cannot tell an
 * update apart from a first result.
 */
using System;
using Com.Kochava.Base;

//---------------------------------------------------------------------------------------------
namespace QuoteTest.Droid.Scripts
{
  //-------------------------------------------------------------------------------------------
  public class KochavaUpdateAttributionListener : Java.Lang.Object, IAttributionUpdateListener
  {
    //-----------------------------------------------------------------------------------------
    public void OnAttributionUpdated(string attribution)
    {
      QuoteTest.Scripts.Models.UserModel.Instance.OnAttributionReceived(attribution);
    }
  }
}
