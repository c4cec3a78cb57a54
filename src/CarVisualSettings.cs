/*
 * Keeps one car's paint, wheel-paint, decal-set and preset entries, which share a single integer
 * id counter, and tracks the active paint, wheel paint and decal set as list indices. A static
 * cache keyed by car name loads each settings asset once, stores an Instantiate copy and can build
 * that copy's custom preset from the player's profile. The custom preset uses
 * Settings.customPresetId and is built or updated along InitCustomForCar, then InitCustom*ForCar,
 * then GetOrCreateCustomPaint. The static decal queries load the given cars and then scan every
 * cached instance's decal sets across views 0, 1 and 2.
 */
using NetworkModel;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CarVisual;

/// <summary>
/// Class for CarPaintDesc storage. ScriptableObject for each car.
/// Can add, remove CarPaintDesc's. One of them is active.
/// OnEnable creates default entries when lists are empty and assigns
/// missing ids.
/// </summary>
public class CarVisualSettings : ScriptableObject {
    /// <summary>
    /// Car name to cached Instantiate copy, shared by LoadSettingsByCarName, the decal queries and
    /// CleanupSettingsCache.
    /// </summary>
    static Dictionary<string, CarVisualSettings> visualSettings = new Dictionary<string, CarVisualSettings>();

    Texture2D _ambientOcclusion;
    public Texture2D ambientOcclusion {
        get {
            if (_ambientOcclusion == null) {
                // Lowercasing first lets both removals match any casing; "Sedan_Settings(Clone)"
                // becomes "sedan_settings(clone)", then "sedan(clone)", then "sedan_ao". A failed
                // load leaves the field null, so the next access tries to load again.
                string name = this.name.ToLower().Replace("_settings", string.Empty).Replace("(clone)", string.Empty) + "_ao";
                _ambientOcclusion = ResourcesLoader.Load("CarAmbientOcclusion/" + name) as Texture2D;
            }

            return _ambientOcclusion;
        }
    }

    /// <summary>
    /// CleanupSettingsCache calls this before destroying the instance.
    /// </summary>
    public void UnloadResources() {
        if (_ambientOcclusion != null) {
            Resources.UnloadAsset(_ambientOcclusion);
        }
    }

    public CarWindowsSettings windows;

    /// <summary>
    /// When true, FullDecalSet merges in the custom decal set if one exists.
    /// </summary>
    public bool isPlayerCar = true;

    [SerializeField]
    private int _paint;
    /// <summary>
    /// The getter indexes the list without the bound check that Paint does. The setter maps an id
    /// to an index; an unknown id gives FindIndex -1, which the clamp turns into 0. With ids [5,
    /// 7], setting 9 selects the entry with id 5.
    /// </summary>
    public int PaintId {
        get {
            return _paints[_paint].Id;
        }

        set {
            _paint = Mathf.Clamp(_paints.FindIndex(a => a.Id == value), 0, _paints.Count - 1);   
        }
    }
    [SerializeField]
    private int _wheelPaint;
    public int WheelPaintId {
        get {
            return _wheelPaints[_wheelPaint].Id;
        }
        set {
            _wheelPaint = Mathf.Clamp(_wheelPaints.FindIndex(a => a.Id == value), 0, _wheelPaints.Count - 1);
        }
    }
    [SerializeField]
    private int _decalsIndex = 0;
    public int DecalsId {
        get {
            return _decals[_decalsIndex].Id;
        }
        set {
            _decalsIndex = Mathf.Clamp(_decals.FindIndex(a => a.Id == value), 0, _decals.Count - 1);
        }
    }

    /// <summary>
    /// Last id handed out. One counter is shared by paints, wheel paints, decal sets and presets,
    /// so no two of them get the same id from GetNextId.
    /// </summary>
    [SerializeField]
    private int _nextId;

    public WheelPaintDesc WheelPaint {
        get {
            // A stale index left by a shrunk list is pulled down to the last element and stored
            // before the read.
            if (_wheelPaint >= _wheelPaints.Count) {
                _wheelPaint = _wheelPaints.Count - 1;
            }

            return _wheelPaints[_wheelPaint];
        }
        set {
            // An object that is not in the list resets the selection to the first entry.
            _wheelPaint = _wheelPaints.IndexOf(value);
            if (_wheelPaint == -1) {
                _wheelPaint = 0;
            }
        }
    }
    public CarPaintDesc Paint {
        get {
            if (_paint >= _paints.Count) {
                _paint = _paints.Count - 1;
            }

            return _paints[_paint];
        }
        set {
            _paint = _paints.IndexOf(value);
            if (_paint == -1) {
                _paint = 0;
            }
        }
    }
    public CarDecalLayers DecalSet {
        get {
            // Returns FullDecalSet, so the result may be a new merged object rather than an
            // element of _decals, while the setter only selects existing list members.
            return FullDecalSet;
        }
        set {
            _decalsIndex = _decals.IndexOf(value);
            if (_decalsIndex == -1) {
                _decalsIndex = 0;
            }
        }
    }
    public CarDecalLayers FullDecalSet {
        get {
            if (_decalsIndex >= _decals.Count) {
                _decalsIndex = _decals.Count - 1;
            }
            
            // Non-player cars, and cars without a custom decal set, get the selected list element
            // itself. Otherwise every call builds a new object that adds the selected set and then
            // the custom set, and that object is not stored back into _decals.
            if (!isPlayerCar || GetDecalSetById(Settings.customPresetId) == null) {
                return _decals[_decalsIndex];
            } else {
                //create full copy
                CarDecalLayers ret = CarDecalLayers.Create(_decalsIndex);
                ret.Add(_decals[_decalsIndex]);
                ret.Add(GetDecalSetById(Settings.customPresetId));
                return ret;
            }
        }
    }
    public CarDecalLayers CustomDecalSet {
        get {
            return GetDecalSetById(Settings.customPresetId);
        }
    }

    #region Editor stuff
    [SerializeField]
    private List<CarPaintDesc> _paints = new List<CarPaintDesc>();
    [SerializeField]
    private List<WheelPaintDesc> _wheelPaints = new List<WheelPaintDesc>();
    [SerializeField]
    private List<CarDecalLayers> _decals = new List<CarDecalLayers>();
    [SerializeField]
    private List<CarVisualPreset> _presets = new List<CarVisualPreset>();
    public List<CarPaintDesc> Paints {
        get { return _paints; }
        set { _paints = value; }
    }
    public List<WheelPaintDesc> WheelPaints {
        get { return _wheelPaints; }
        set { _wheelPaints = value; }
    }
    public List<CarDecalLayers> DecalSets {
        get { return _decals; }
        set { _decals = value; }
    }
    public List<CarVisualPreset> Presets {
        get { return _presets; }
        set { _presets = value; }
    }

    public int NextId { get { return _nextId; } }
    #endregion


    /// <summary>
    /// Loads visual settings from resources by car name.
    /// </summary>
    public static CarVisualSettings LoadSettingsByCarName(string car, bool initCustom = true) {
        CarVisualSettings settings = null;
        // A cache hit returns the existing instance whatever initCustom is; the flag only matters
        // on the first load of a car.
        if (!visualSettings.TryGetValue(car, out settings)) {

            // For car "sedan" the resource path is "CarVisualSettings/sedan_settings".
            settings = ResourcesLoader.Load(string.Format("CarVisualSettings/{0}_settings", car)) as CarVisualSettings;

            if (settings == null) {
                Debug.LogError("Can't find CarPaint data for " + car);
                // Nothing is cached on failure, so a later call loads again.
                return null;
            }

            // The copy is cached before InitCustomForCar runs, so custom entries are added to the
            // copy and not to the loaded asset.
            settings = GameObject.Instantiate(settings);
            visualSettings.Add(car, settings);

            if (initCustom) {
                settings.InitCustomForCar(car);
            }
        }

        return settings;
    }

    public static void CleanupSettingsCache() {
        if (visualSettings.Count > 0) {
            foreach (KeyValuePair<string, CarVisualSettings> pair in visualSettings) {
                pair.Value.UnloadResources();
                // Destroying each instance inside the loop is fine, but the dictionary is replaced
                // afterwards because removing entries while enumerating it would throw.
                GameObject.DestroyImmediate(pair.Value);
            }

            visualSettings = new Dictionary<string, CarVisualSettings>();
        }
    }

    int GetNextId() {
        // Pre-increment: if _nextId is 4, the id returned is 5 and the counter stays at 5.
        ++_nextId;
        return _nextId;
    }

    /// <summary>
    /// Gives each of the three lists at least one entry, which CreatePreset's [0] reads depend on.
    /// Each default entry uses up an id from the counter.
    /// </summary>
    private void OnEnable() {

        if (windows == null)
            windows = new CarWindowsSettings();

        if (_paints == null || _paints.Count == 0)
            CreateCarPaintDescr();
        if (_wheelPaints == null || _wheelPaints.Count == 0)
            CreateWheelPaintDescr();
        if (_decals == null || _decals.Count == 0)
            CreateDecalSet();


        // Only paint ids are scanned here. With _nextId 3 and paint ids [2, 8], the counter moves
        // to 8, so the next id is 9 and does not repeat a paint id.
        int maxId = -1;
        foreach (var item in _paints) {
            maxId = Mathf.Max(maxId, item.Id);
        }

        if (_nextId < maxId) {
            _nextId = maxId;
        }

        // An id of 0 marks an entry without an id; each one gets the next counter value, in list
        // order paints, wheel paints, decal sets.
        foreach (var item in _paints) {
            if (item.Id == 0)
                item.Id = GetNextId();
        }
        foreach (var item in _wheelPaints) {
            if (item.Id == 0)
                item.Id = GetNextId();
        }
        foreach (var item in _decals) {
            if (item.Id == 0)
                item.Id = GetNextId();
        }
    }

    /// <summary>
    /// The parameterless overloads draw from the counter, while the overloads that take an id leave
    /// the counter alone; GetOrCreateCustomPaint uses those to give entries
    /// Settings.customPresetId.
    /// </summary>
    public WheelPaintDesc CreateWheelPaintDescr() {
        return CreateWheelPaintDescr(GetNextId());
    }
    public WheelPaintDesc CreateWheelPaintDescr(int paintId) {
        WheelPaintDesc desc = WheelPaintDesc.Create(paintId);

        _wheelPaints.Add(desc);

        return desc;
    }
    public CarPaintDesc CreateCarPaintDescr() {
        return CreateCarPaintDescr(GetNextId());
    }
    public CarPaintDesc CreateCarPaintDescr(int paintId) {
        CarPaintDesc desc = CarPaintDesc.Create(paintId);
            
        _paints.Add(desc);

        return desc;
    }
    public CarDecalLayers CreateDecalSet() {
        return CreateDecalSet(GetNextId());
    }
    public CarDecalLayers CreateDecalSet(int paintId) {
        CarDecalLayers decal = CarDecalLayers.Create(paintId);

        _decals.Add(decal);

        return decal;
    }

    /// <summary>
    /// On the first call this creates a preset and a paint, decal set and wheel paint that all use
    /// Settings.customPresetId, and points the preset at them. On later calls it looks up the
    /// existing entries by that id. It then applies the given overrides and returns the custom
    /// paint.
    /// </summary>
    public CarPaintDesc GetOrCreateCustomPaint(ClearCoatType coatType, Color color, NetworkModel.WheelPaint customWheelPaint, NetworkModel.CustomPaintInfo customPresetInfo, NetworkModel.DecalLayers customDecals) {
        CarVisualSettings car = this;
        CarPaintDesc customPaintDescr = null;
        CarDecalLayers customDecalSet = null;
        WheelPaintDesc customWheelPaintDescr = null;

        CarVisualPreset preset = car.Presets.Find(a => a.Id == Settings.customPresetId);
        if (preset == null) {
            // CreatePreset uses up a counter id before Id is overwritten with the custom id.
            preset = car.CreatePreset();
            preset.Id = Settings.customPresetId;

            customPaintDescr = car.CreateCarPaintDescr(Settings.customPresetId);
            customDecalSet = car.CreateDecalSet(Settings.customPresetId);
            customWheelPaintDescr = car.CreateWheelPaintDescr(Settings.customPresetId);

            preset.PaintId = Settings.customPresetId;
            preset.WheelPaintId = Settings.customPresetId;
            preset.DecalSetId = Settings.customPresetId;
        } else {
            customPaintDescr = car.GetCarPaintById(Settings.customPresetId);
            customDecalSet = car.GetDecalSetById(Settings.customPresetId);
            customWheelPaintDescr = car.GetWheelPaintById(Settings.customPresetId);
        }

        if (customPresetInfo != null) {
            // This repoints the custom preset at the ids in customPresetInfo, which may be
            // ordinary entries. The colour and decal edits below still go to the custom entries
            // found above.
            CarVisualPreset p = this.Presets.Find(cvp => cvp.Id == Settings.customPresetId);
            p.DecalSetId = customPresetInfo.DecalSetId;
            p.WheelPaintId = customPresetInfo.WheelPaintId;
            p.PaintId = customPresetInfo.PaintId;
        }

        if (customWheelPaint != null) {
            // The three-argument Color constructor sets alpha to 1.
            Color wheelClr = new Color((float)customWheelPaint.R, (float)customWheelPaint.G, (float)customWheelPaint.B);

            customWheelPaintDescr.Color = wheelClr;
            customWheelPaintDescr.RimId = customWheelPaint.RimId;
        }

        if (customDecals != null) {
            var left = new List<CarDecalDesc>();
            var right = new List<CarDecalDesc>();
            var top = new List<CarDecalDesc>();
            foreach (var decal in customDecals.LeftLayer) {
                left.Add(NetworkDecalToCarDecalDesc(decal));
            }
            foreach (var decal in customDecals.RightLayer) {
                right.Add(NetworkDecalToCarDecalDesc(decal));
            }
            foreach (var decal in customDecals.TopLayer) {
                top.Add(NetworkDecalToCarDecalDesc(decal));
            }
            // View 0 takes the left layer, 2 the right and 1 the top. The decal queries read the
            // same three view numbers.
            customDecalSet.SetLayersForView(0, left);
            customDecalSet.SetLayersForView(2, right);
            customDecalSet.SetLayersForView(1, top);
        }

        // This keeps the custom preset out of the UseInRandom lookups in
        // InitCustomPresetInfoForCar and GetOriginalWheelsPaintId.
        preset.UseInRandom = false;

        customPaintDescr.clearCoatType = coatType;
        // Any previous palette is replaced by a one-colour array.
        customPaintDescr.palette = new Color[] { color };

        return customPaintDescr;
    }

    /// <summary>
    /// Network values are fixed-point integers. Scale 1500 becomes 1.5, Angle 45 becomes 0.5 and X
    /// 250 becomes 0.25. The colour alpha is set to 0.
    /// </summary>
    private CarDecalDesc NetworkDecalToCarDecalDesc(NetworkModel.Decal networkDecal) {
        CarDecalDesc res = new CarDecalDesc();
        res.packId = DecalLibrary.instance.GetPackIdByShortDecalId(networkDecal.ShortDecalId);
        res.decalId = DecalLibrary.instance.GetDecalIdByShortId(networkDecal.ShortDecalId);
        res.flipped = networkDecal.Flipped;
        res.scale = networkDecal.Scale / 1000f;
        res.angle = ((float)networkDecal.Angle) / 90;
        res.x = ((float)networkDecal.X) / 1000;
        res.y = ((float)networkDecal.Y) / 1000;
        res.color = new Color32((byte)networkDecal.R, (byte)networkDecal.G, (byte)networkDecal.B, 0);
        return res;
    }

    /// <summary>
    /// Requires all three lists to be non-empty, which OnEnable ensures. The new preset gets a
    /// counter id and points at the first paint, wheel paint and decal set.
    /// </summary>
    public CarVisualPreset CreatePreset() {
        CarVisualPreset desc = new CarVisualPreset();
        _presets.Add(desc);

        desc.Id = GetNextId();
        desc.PaintId = _paints[0].Id;
        desc.WheelPaintId = _wheelPaints[0].Id;
        desc.DecalSetId = _decals[0].Id;

        return desc;
    }

    public void InitCustomForCar(string car) {
        var pf = Settings.Instance.profile;
        // With no profile, or no car with this model in it, currCar is null. The custom preset is
        // then still built, in black NORMAL coat with no overrides.
        var currCar = (pf == null) ? null : pf.Cars.Find((pcar) => pcar.Model == car);

        InitCustomForCar(currCar);
    }

    /// <summary>
    /// Collects the custom settings from the network car and fills in missing wheel paint and
    /// preset info on that car object. It then passes them to GetOrCreateCustomPaint.
    /// </summary>
    public void InitCustomForCar(NetworkModel.Car currCar) {
        Color clr = Color.black;
        ClearCoatType coat = ClearCoatType.NORMAL;
        NetworkModel.WheelPaint wheelPaint = null;
        NetworkModel.CustomPaintInfo customPaintInfo = null;
        NetworkModel.DecalLayers customDecals = null;

        if (currCar != null) {
            if (currCar.CustomPaint != null) {
                var curCarCustomPaint = currCar.CustomPaint;
                coat = (ClearCoatType)curCarCustomPaint.Coat;
                // Colour channels are cast to float before building the Color.
                clr = new Color(
                    (float)curCarCustomPaint.R,
                    (float)curCarCustomPaint.G,
                    (float)curCarCustomPaint.B,
                    (float)curCarCustomPaint.A
                );
            }

            if (currCar.CustomDecals != null) {
                customDecals = currCar.CustomDecals;
            }

            if (currCar.CustomWheelPaint != null) {
                wheelPaint = currCar.CustomWheelPaint;
            }
            else {
                // The default wheel paint is written back to the profile car and saved at once.
                wheelPaint = InitCustomWheelPaintForCar(currCar);
                currCar.CustomWheelPaint = wheelPaint;
                Settings.Instance.SaveProfile();
            }

            if (currCar.CustomPresetInfo != null) {
                customPaintInfo = currCar.CustomPresetInfo;
            }
            else {
                // The generated preset info is attached to the car object; SaveProfile is not
                // called in this branch.
                customPaintInfo = InitCustomPresetInfoForCar(currCar);
                currCar.CustomPresetInfo = customPaintInfo;
            }
        }

        this.GetOrCreateCustomPaint(coat, clr, wheelPaint, customPaintInfo, customDecals);
    }

    /// <summary>
    /// Gives a default wheel paint: grey 0.65 on each channel, alpha 1, stock rim. A null car gives
    /// null.
    /// </summary>
    NetworkModel.WheelPaint InitCustomWheelPaintForCar(NetworkModel.Car currCar) {
        if (currCar == null) {
            return null;
        }

        NetworkModel.WheelPaint res = new NetworkModel.WheelPaint();
        res.A = 1;
        res.R = 0.65f;
        res.G = 0.65f;
        res.B = 0.65f;
        res.RimId = CarWheels.StockRimId;

        return res;
    }

    public NetworkModel.CustomPaintInfo InitCustomPresetInfoForCar(NetworkModel.Car currCar) {
        NetworkModel.CustomPaintInfo res = new NetworkModel.CustomPaintInfo();

        // A car on the custom preset gets all three ids pointing at the custom entries. Its
        // original preset is the first preset that has UseInRandom set and is not RaceOnly.
        if (currCar.PaintId == Settings.customPresetId) {
            int basePresetId = this.Presets.Find(p => p.UseInRandom && !p.RaceOnly).Id;
            res.DecalSetId = Settings.customPresetId;
            res.WheelPaintId = Settings.customPresetId;
            res.PaintId = Settings.customPresetId;
            res.OriginalPresetId = basePresetId;
        }
        else {
            var preset = this.GetPresetById(currCar.PaintId);
            // An unknown PaintId leaves res with its default field values.
            if (preset != null) {
                res.DecalSetId = preset.DecalSetId;
                res.WheelPaintId = preset.WheelPaintId;
                res.PaintId = preset.PaintId;
                res.OriginalPresetId = preset.Id;
            }
        }

        return res;
    }

    /// <summary>
    /// Each lookup returns the first entry with a matching id, or null.
    /// </summary>
    public CarVisualPreset GetPresetById(int id) {
        return Presets.Find(x => x.Id == id);
    }
    public CarPaintDesc GetCarPaintById(int id) {
        return Paints.Find(x => x.Id == id);
    }
    public WheelPaintDesc GetWheelPaintById(int id) {
        return WheelPaints.Find(x => x.Id == id);
    }
    public CarDecalLayers GetDecalSetById(int id) {
        return DecalSets.Find(x => x.Id == id);
    }

    /// <summary>
    /// Picks the preset whose wheel paint counts as the car's original. A car on the custom preset
    /// gets the first RaceOnly preset under RaceMod and the first UseInRandom preset otherwise. Any
    /// other car gets the preset whose PaintId, not Id, equals car.PaintId. With no match it falls
    /// back to Presets[0].
    /// </summary>
    public int GetOriginalWheelsPaintId(NetworkModel.Car car) {
        if (Presets.Count == 0) {
            Debug.LogError("Invalid presets container!");
            return Settings.customPresetId;
        }

        CarVisualPreset preset = null;
        if (car.PaintId == Settings.customPresetId) {
            preset = Presets.Find(delegate (CarVisualPreset preset2) {
                return car.Upgrades.RaceMod ? preset2.RaceOnly : preset2.UseInRandom;
            });
        } else {
            preset = Presets.Find(delegate (CarVisualPreset preset2) {
                return preset2.PaintId == car.PaintId;
            });
        }
        if (preset == null) {
            preset = Presets[0];
        }

        return preset.WheelPaintId;
    }

    /// <summary>
    /// These four methods expect the custom preset to exist already, as created by
    /// GetOrCreateCustomPaint.
    /// </summary>
    public void ReinitCustomPreset(NetworkModel.CustomPaintInfo customPresetInfo) {
        CarVisualPreset p = this.GetPresetById(Settings.customPresetId);
        p.DecalSetId = customPresetInfo.DecalSetId;
        p.WheelPaintId = customPresetInfo.WheelPaintId;
        p.PaintId = customPresetInfo.PaintId;
    }

    public void ChangeCustomPaint(int customPaintId) {
        CarVisualPreset p = this.GetPresetById(Settings.customPresetId);
        p.PaintId = customPaintId;
    }

    public void ChangeCustomWheelPaint(int customWheelPaintId) {
        CarVisualPreset p = this.GetPresetById(Settings.customPresetId);
        p.WheelPaintId = customWheelPaintId;
    }

    public void ChangeCustomDecalSet(int customDecalSetId) {
        CarVisualPreset p = this.GetPresetById(Settings.customPresetId);
        p.DecalSetId = customDecalSetId;
    }

    /// <summary>
    /// Returns the first preset whose three ids all match the current selections, reading them
    /// through the id getters. If no preset matches, the result is Settings.customPresetId.
    /// </summary>
    public int GetCurrentPreset() {
        var currCarVirtualPreset = this.Presets.Find(p => p.DecalSetId == this.DecalsId && p.PaintId == this.PaintId && p.WheelPaintId == this.WheelPaintId);
        if (currCarVirtualPreset == null) {
            //current preset is custom
            return Settings.customPresetId;
        }

        return currCarVirtualPreset.Id;
    }

    /// <summary>
    /// Both overloads build "pack/decal" keys, for example pack "p1" and decal "d3" give "p1/d3",
    /// so used and library names can be compared as strings.
    /// </summary>
    private static string DecalFullName(CarDecalDesc decal) {
        return decal.packId + "/" + decal.decalId;
    }

    private static string DecalFullName(string pack, Decal decal) {
        return pack + "/" + decal.decalId;
    }

    private static HashSet<string> GetUsedDecalsInLayer(List<CarDecalDesc> layer) {
        HashSet<string> ret = new HashSet<string>();

        foreach (CarDecalDesc decal in layer) {
            ret.Add(DecalFullName(decal));
        }

        return ret;
    }

    /// <summary>
    /// Collects keys of decals that DecalLibrary cannot find by pack and decal id.
    /// </summary>
    private static HashSet<string> GetWrongDecalsInLayer(List<CarDecalDesc> layer) {
        HashSet<string> ret = new HashSet<string>();

        foreach (CarDecalDesc decal in layer) {
            if (DecalLibrary.instance.FindDecal(decal.packId, decal.decalId) == null) {
                ret.Add(DecalFullName(decal));
            }
        }

        return ret;
    }

    /// <summary>
    /// Loads the listed cars without custom init, then scans every cached instance, including cars
    /// cached by earlier calls. Their custom decal sets are included only if those cars were loaded
    /// earlier with initCustom.
    /// </summary>
    public static HashSet<string> GetUsedDecals(List<string> cars) {
        HashSet<string> ret = new HashSet<string>();

        foreach (string car in cars) {
            LoadSettingsByCarName(car, false);
        }

        foreach (KeyValuePair<string, CarVisualSettings> car in visualSettings) {
            foreach (CarDecalLayers decalSet in car.Value._decals) {
                ret.UnionWith(GetUsedDecalsInLayer(decalSet.GetLayersForView(0)));
                ret.UnionWith(GetUsedDecalsInLayer(decalSet.GetLayersForView(2)));
                ret.UnionWith(GetUsedDecalsInLayer(decalSet.GetLayersForView(1)));
            }
        }

        return ret;
    }

    /// <summary>
    /// Same loading and scan as GetUsedDecals, but keeps only decals missing from the library.
    /// </summary>
    public static HashSet<string> GetWrongDecals(List<string> cars) {
        HashSet<string> ret = new HashSet<string>();

        foreach (string car in cars) {
            LoadSettingsByCarName(car, false);
        }

        foreach (KeyValuePair<string, CarVisualSettings> car in visualSettings) {
            foreach (CarDecalLayers decalSet in car.Value._decals) {
                ret.UnionWith(GetWrongDecalsInLayer(decalSet.GetLayersForView(0)));
                ret.UnionWith(GetWrongDecalsInLayer(decalSet.GetLayersForView(2)));
                ret.UnionWith(GetWrongDecalsInLayer(decalSet.GetLayersForView(1)));
            }
        }

        return ret;
    }

    /// <summary>
    /// All library decal keys minus the used keys. GetUsedDecals loads the same cars again, which
    /// the cache turns into lookups.
    /// </summary>
    public static HashSet<string> GetUnusedDecals(List<string> cars) {
        HashSet<string> ret = new HashSet<string>();

        foreach (string car in cars) {
            LoadSettingsByCarName(car, false);
        }
        foreach (DecalPack pack in DecalLibrary.instance.packs) {
            foreach (Decal decal in pack.decals) {
                ret.Add(DecalFullName(pack.packId, decal));
            }
        }

        ret.ExceptWith(GetUsedDecals(cars));
        return ret;
    }
}
