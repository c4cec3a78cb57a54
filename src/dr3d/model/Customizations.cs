/*
 * Groups the customization catalog: stock paint and tint colors, decal and rim assets, and a price
 * table keyed by PaintDetail and then PaintFinishType. Setters store the given collection
 * reference and raise the matching __isset flag; nothing here creates the collections, so each
 * getter returns null until its setter runs.
 */
using System;
using System.Collections.Generic;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
  [Serializable]
  public class Customizations 
  {
    private List<CustomizationColor> _stockPaints;
    private List<CustomizationColor> _stockTints;
    /// <summary>
    /// A price is read as CustomPaintPrices[detail][finish]; the indexer throws
    /// KeyNotFoundException when either key is absent, so TryGetValue suits lookups that may miss.
    /// </summary>
    private Dictionary<PaintDetail, Dictionary<PaintFinishType, int>> _customPaintPrices;
    private List<CustomizationAsset> _decals;
    private List<CustomizationAsset> _rims;

    public Isset __isset;

    public List<CustomizationColor> StockPaints
    {
      get
      {
        return _stockPaints;
      }
      set
      {
        __isset.stockPaints = true;
        this._stockPaints = value;
      }
    }

    public List<CustomizationColor> StockTints
    {
      get
      {
        return _stockTints;
      }
      set
      {
        __isset.stockTints = true;
        this._stockTints = value;
      }
    }

    public Dictionary<PaintDetail, Dictionary<PaintFinishType, int>> CustomPaintPrices
    {
      get
      {
        return _customPaintPrices;
      }
      set
      {
        __isset.customPaintPrices = true;
        this._customPaintPrices = value;
      }
    }

    public List<CustomizationAsset> Decals
    {
      get
      {
        return _decals;
      }
      set
      {
        __isset.decals = true;
        this._decals = value;
      }
    }

    public List<CustomizationAsset> Rims
    {
      get
      {
        return _rims;
      }
      set
      {
        __isset.rims = true;
        this._rims = value;
      }
    }

    /// <summary>
    /// A flag is true once its setter has run, even when the value assigned was null.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool stockPaints;
      public bool stockTints;
      public bool customPaintPrices;
      public bool decals;
      public bool rims;
    }
  }
}
