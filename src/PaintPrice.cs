/*
 * Holds per-car paint prices (a stock price, a custom price and one price per clear-coat material)
 * as serialized lists. GetPriceByName returns the first entry whose carName equals the argument
 * exactly, or null when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaintPrice : MonoBehaviour {

	[System.Serializable]
	public class PaintPriceData{

		[System.Serializable]
		public class MaterialPrice {
			public ClearCoatType material;
			public Money price = new Money();

			public MaterialPrice(ClearCoatType mat){
				material = mat;
			}
		}
			
		public string carName;
		public Money stockPrice = new Money();
		public Money customPrice = new Money();
		public List<MaterialPrice> materialPrices = new List<MaterialPrice>();

		public PaintPriceData(string name){
			carName = name;
		}
	}

	public List<PaintPriceData> paintPrices = new List<PaintPriceData>();


	public PaintPriceData GetPriceByName(string carName){
		return paintPrices.Find(a => a.carName == carName );
	}
	
}
