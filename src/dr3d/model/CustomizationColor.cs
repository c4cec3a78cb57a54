/*
 * Holds one customization color record: id, color value, paint finish type and price id. Each
 * setter also raises its flag in __isset, so an assigned zero or default finish can be told apart
 * from an unset field.
 */
using System;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
  [Serializable]
  public class CustomizationColor 
  {
    private int _id;
    private int _color;
    private PaintFinishType _finishType;
    private int _priceId;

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

    public int Color
    {
      get
      {
        return _color;
      }
      set
      {
        __isset.color = true;
        this._color = value;
      }
    }

    public PaintFinishType FinishType
    {
      get
      {
        return _finishType;
      }
      set
      {
        __isset.finishType = true;
        this._finishType = value;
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

    /// <summary>
    /// Flags start false and are set only by the property setters, never cleared here.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool id;
      public bool color;
      public bool finishType;
      public bool priceId;
    }
  }
}
