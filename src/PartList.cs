/*
 * Fills a row of upgrade-card widgets with the free upgrade cards for the current car's class, one
 * widget for each category and grade pair with a positive count. The serialized first widget
 * serves as the template: extra widgets are cloned from it and placed to its right, and widgets
 * left over from an earlier pass are removed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PartList : MonoBehaviour {
	[SerializeField]
	UpgradePart firstPart;
	float offset = 310f;

	public List<UpgradePart> partList { get; private set; }


	void OnEnable() {
		Repaint();
	}
	void Repaint() {
		// Re-shows the template, which the trimming loop hides on a pass that found no cards.
		firstPart.gameObject.SetActive(true);
		InfoCarData.CarClass myCarClass = InfoCarData.CurrentCarClass();			
		if (partList == null || partList.Count == 0)
			partList = new List<UpgradePart>() { firstPart };

		Dictionary<UpgradeData2.UpgradeCategory, Dictionary<UpgradeData2.UpgradeGrade, int>>
			freeUpgradeCardsByCategoriesAndGrades =
			Settings.Instance.GetFreeUpgradeCardsByClass(myCarClass.ToString());			

		int cardsNumber = 0;
		for (UpgradeData2.UpgradeCategory category = UpgradeData2.UpgradeCategory.Engine; category < UpgradeData2.UpgradeCategory.Total; ++category) {
			// Every category from Engine up to Total must be a key here, or the indexer throws
			// KeyNotFoundException.
			var cardsByCat = freeUpgradeCardsByCategoriesAndGrades[category];
			for (UpgradeData2.UpgradeGrade grade = UpgradeData2.UpgradeGrade.Common; grade < UpgradeData2.UpgradeGrade.Count; ++grade) {
				int cardsQuantity = 0;
				if (cardsByCat.TryGetValue(grade, out cardsQuantity) && cardsQuantity > 0) {
					if (partList.Count <= cardsNumber) {
						GameObject go = Instantiate(firstPart.gameObject);
						go.transform.parent = firstPart.transform.parent;
						go.transform.localScale = firstPart.transform.localScale;
						// Clones sit offset units apart along x from the template, e.g. the third
						// card (cardsNumber 2) is placed 620 to its right.
						go.transform.localPosition = firstPart.transform.localPosition + new Vector3(offset * cardsNumber, 0, 0);
						partList.Add(go.GetComponent<UpgradePart>());
					}
					partList[cardsNumber].carClass = myCarClass;
					partList[cardsNumber].category = category;
					partList[cardsNumber].grade = grade;
					partList[cardsNumber].count = cardsQuantity;
					partList[cardsNumber].Repaint();
					++cardsNumber;//No i++!
				}
			}
		}

		// Removes widgets beyond cardsNumber; with zero cards the template at index 0 is hidden
		// rather than destroyed, and the emptied list is re-seeded with it on the next Repaint.
		for (int i = cardsNumber; cardsNumber < partList.Count; ++i) {
			if (i == 0) partList[cardsNumber].gameObject.SetActive(false);
			else Destroy(partList[cardsNumber].gameObject);
			partList.RemoveAt(cardsNumber);
		}
	}
}
