/*
 * Serializable Fetty championship data: four weekly cars, each with an id and a price offer, plus
 * a collect-all offer and the index of the current week. weekCars exposes the four cars as a list,
 * and currentWeekCar picks one of them by weekIndex.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FettyChampSetting
{
    public string fettyChampId;

    public string description;

    public WeekCar weekCar0;
    public WeekCar weekCar1;
    public WeekCar weekCar2;
    public WeekCar weekCar3;
    public Offer collectOffer;

    /// <summary>
    /// Indexes weekCars, so it must be 0 to 3.
    /// </summary>
    public int weekIndex;

    private List<WeekCar> _weekCars;

    /// <summary>
    /// Copies field values only: the copy refers to the same WeekCar and Offer objects and builds
    /// its own list on first use.
    /// </summary>
    public FettyChampSetting GetCopy()
    {
        var copy = new FettyChampSetting();
        copy.description = description;
        copy.fettyChampId = fettyChampId;
        copy.weekCar0 = weekCar0;
        copy.weekCar1 = weekCar1;
        copy.weekCar2 = weekCar2;
        copy.weekCar3 = weekCar3;
        copy.weekIndex = weekIndex;
        copy.collectOffer = collectOffer;
        return copy;
    }

    public List<WeekCar> weekCars
    {
        // Built on first access and then kept, so later reassignments of the weekCar fields are
        // not seen through this list.
        get { return _weekCars ?? (_weekCars = new List<WeekCar>() { weekCar0, weekCar1, weekCar2, weekCar3 }); }
    }

    public WeekCar currentWeekCar
    {
        get { return weekCars[weekIndex]; }
    }

    [Serializable]
    public class WeekCar
    {
        public string id;
        public Offer offer;
    }

    [Serializable]
    public class Offer
    {
        public int cash;
        public int gold;
    }
}
