/*
 * Holds one customization asset record: id, asset name, price id and paint price id. Each property
 * setter also raises the matching flag in __isset, so a reader can tell a field assigned zero or
 * null from one never assigned.
 */
using System;
using Thrift.Collections;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
  public class CustomizationAsset 
  {
    private int _id;
    private string _assetName;
    private int _priceId;
    private int _paintPriceId;

    public Isset __isset;

    public int Id
    {
      get
      {
        return _id;
      }
      set
      {
        __isset.id = true;
        this._id = value;
      }
    }

    public string AssetName
    {
      get
      {
        return _assetName;
      }
      set
      {
        __isset.assetName = true;
        this._assetName = value;
      }
    }

    public int PriceId
    {
      get
      {
        return _priceId;
      }
      set
      {
        __isset.priceId = true;
        this._priceId = value;
      }
    }

    public int PaintPriceId
    {
      get
      {
        return _paintPriceId;
      }
      set
      {
        __isset.paintPriceId = true;
        this._paintPriceId = value;
      }
    }

    /// <summary>
    /// Flags start false and only the setters set them; writing the private fields directly leaves
    /// them unchanged.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool id;
      public bool assetName;
      public bool priceId;
      public bool paintPriceId;
    }
  }
}
