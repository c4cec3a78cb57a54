/*
 * Holds a car's inspector-assigned static data: price, title, drag race and garage components,
 * logo and panel textures, and wheels. These are exposed through read-only properties, along with
 * bit flags that select what Load and Unload act on.
 */
using UnityEngine;

public class CarStaticData : MonoBehaviour 
{
    [SerializeField]
    int _price;

    [SerializeField]
    string _title = string.Empty;

    [SerializeField]
    CarDragRace _carDragRace;

    [SerializeField]
    CarGarage _carGarage;

    [SerializeField]
    Texture _carLogo;

    [SerializeField]
    Texture _carPanelImage;

    [SerializeField]
    Texture _carBrandLogo;

    [SerializeField]
    CarWheel[] _carWheels;

    public string title
    {
        get
        {
            return _title;
        }
    }

    public int price
    {
        get
        {
            return _price;
        }
    }

    public CarDragRace carDragRace
    {
        get
        {
            return _carDragRace;
        }
    }

    public CarGarage carGarage
    {
        get
        {
            return _carGarage;
        }
    }

    public Texture carLogo
    {
        get
        {
            return _carLogo;
        }
    }

    public Texture carPanelImage
    {
        get
        {
            return _carPanelImage;
        }
    }

    public Texture carBrandLogo
    {
        get
        {
            return _carBrandLogo;
        }
    }

    public CarWheel[] carWheels
    {
        get
        {
            return _carWheels;
        }
    }

    public const uint LOAD_TEXTURES_GARAGE = 1u;
    public const uint LOAD_CAR_DRAG_RACE = 2u;
    public const uint LOAD_CAR_GARAGE = 4u;
    /// <summary>
    /// The flags are separate bits, so they combine with |; LOAD_ALL is 1 | 2 | 4 = 7.
    /// </summary>
    public const uint LOAD_ALL = LOAD_TEXTURES_GARAGE | LOAD_CAR_DRAG_RACE | LOAD_CAR_GARAGE;

    public void Load(uint mask)
    {
    }

    public void Unload(uint mask)
    {
    }
}
