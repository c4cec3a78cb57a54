/*
 * Fills a screen with a car's full name and loads its thumbnail asynchronously, using the paint of
 * the player's owned copy.
 */
using UnityEngine;

public class GetRaceTypeCarScreen : IScreen
{
    [SerializeField]
    private UITexture carTexture;

    [SerializeField]
    private UILabel carNameTxt;

    public void Repaint(string carID)
    {
        var info = InfoCarData.instance.CarInfoByName(carID);

        carNameTxt.text = info.fullName;

        var car = Settings.Instance.profile.Cars.Find(a => a.Model == carID);

        // The texture stays hidden until the thumbnail callback supplies an image, so an old image
        // isn't shown in the meantime.
        carTexture.gameObject.SetActive(false);

        InfoCarData.instance.carThumbnails.GetThumbnailForCar(carID, car.PaintId, res =>
        {
            carTexture.mainTexture = res;
            carTexture.gameObject.SetActive(true);
        });
    }
}
