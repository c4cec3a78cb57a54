/*
 * Xunit tests that drive the garage's customisation and purchase flows through the game's own
 * components. Each test builds the objects a prefab would hold, steps frames, presses buttons,
 * then checks the fund left and the car saved in the profile. Root objects made through Make are
 * recorded and destroyed in Dispose, which also resets the settings object, shop listeners,
 * touches and, when Garage() ran, the assets it handed to Resources. Every test points
 * GAME_DATA_DIR at a new temporary folder, so a profile saved by one test is not read by the next.
 * The tests share process-wide statics, so the setup order in the constructor and the teardown
 * order in Dispose both matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using Soomla;
using Soomla.Store;
using com.cyrevex.dragracing.protocol.purchase;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static ScenePart;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so the constructor and
/// Dispose bracket every single test.
/// </summary>
public class CustomizationTests : IDisposable
{
    /// <summary>
    /// Only root objects are listed; a child made by Make goes when its parent is destroyed, so
    /// listing it too would destroy it twice.
    /// </summary>
    readonly List<GameObject> made = new List<GameObject>();
    /// <summary>
    /// Set by Garage() once it has handed the hatch, decal library and fame assets to Resources, so
    /// Dispose knows to take them back.
    /// </summary>
    bool garage;

    public CustomizationTests()
    {
        // CreateTempSubdirectory makes a new, uniquely named folder on every call, so each test
        // starts with no saved profile.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        // A settings object left from an earlier test is destroyed here, so this test's first
        // Settings.Instance read starts from the new folder.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        // Children made under these roots are destroyed with them.
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        // Settings may have been recreated during the test, for example by the reads after a
        // profile is saved, so it is dropped again.
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // Listeners added in a test, such as the OnPurchaseFailed lambda, must not stay attached
        // to the static events into the next test.
        ShopDescription.ClearListeners();
        // A granted pack makes the process's next cash spend one made after a purchase.
        typeof(Money).GetProperty("CommonJustPurchased").SetValue(null, false);
        // An empty array means no finger is down; the drag and pinch tests leave their last
        // touches behind.
        Input.touches = new Touch[0];
        if (garage)
        {
            // Handing null takes back the prototypes Garage() registered under these paths.
            Resources.Hand("CarGarage/hatch", null);
            Resources.Hand("Decals/DecalLibrary", null);
            Resources.Hand("Fame", null);
            // The decal library in the scene is reached through its static instance, so the next
            // Garage() call starts without one.
            UnityEngine.Object.DestroyImmediate(DecalLibrary.instance.gameObject);
            // The car's visual settings loaded for this player's custom look.
            CarVisualSettings.CleanupSettingsCache();
        }
    }

    /// <summary>
    /// Making the object inactive before any component is added lets a test set fields before Awake
    /// and OnEnable run at SetActive(true). A child is parented and left to its parent's
    /// destruction; a root is recorded for Dispose.
    /// </summary>
    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    // The clear coats as the library asset holds them: one of each type, with their defaults.
    class ClearCoats : ClearCoatLibrary.InstanceFactory
    {
        /// <summary>
        /// Each call returns a new instance from CreateInstance, so no library asset has to be
        /// found through Resources.
        /// </summary>
        public ClearCoatLibrary Create()
        {
            return ScriptableObject.CreateInstance<ClearCoatLibrary>();
        }
    }

    // The screen controller with the given prototypes, held inactive as prefabs are.
    ScreenController Screens(params GameObject[] prefabs)
    {
        // Every call makes a new UI root recorded in made, so each test's controller is destroyed
        // in Dispose.
        return ScenePart.Controller(Make("UI", false), prefabs);
    }

    // The bank with one pack of cash for real money.
    GameObject BankPrefab()
    {
        // Kept inactive, so BankScreen wakes only in the copy the controller makes.
        GameObject prefab = Make("Bank", false);
        var bank = prefab.AddComponent<BankScreen>();
        bank.commonRoot = Make("common", true, prefab);
        bank.premiumRoot = Make("premium", true, prefab);
        bank.commonTab = Child<UIButton>(prefab);
        bank.premiumTab = Child<UIButton>(prefab);
        bank.closeButton = Child<UIButton>(prefab);
        // The pack button sits under commonRoot; its price and amount labels hang from the prefab
        // root.
        var pack = new BankScreen.UiPack { button = Child<UIButton>(bank.commonRoot), price = Child<UILabel>(prefab), amount = Child<UILabel>(prefab) };
        pack.product = pack.button.gameObject.AddComponent<ShopProduct>();
        // This market ID is what the first test finds stored under the receipt key.
        pack.product.productMarketId = "pack_common_small";
        // 50000 common is what the first test expects the fund to reach and keep over two starts;
        // a second grant would show as 100000.
        pack.product.common = 50000;
        bank.uiPacks.Add(pack);
        return prefab;
    }

    // The purchase check's yes, given by the test itself at the game's check address: every receipt sent is confirmed.
    static HttpListener ConfirmingCheck()
    {
        var listener = new HttpListener();
        // Listening on the game's own service address makes its purchase call reach this listener;
        // HttpListener requires every prefix to end with a slash.
        listener.Prefixes.Add(ShopDescription.ServiceAddr + "/");
        listener.Start();
        // Requests are served on a separate thread, so the test thread can keep stepping frames
        // while the game waits for its answer.
        new Thread(() =>
        {
            HttpListenerContext context;
            // The loop ends when GetContext throws, which happens once the using block in the test
            // disposes the listener.
            while ((context = Try(listener.GetContext)) != null)
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                // The body is one Thrift compact-protocol message, whose header gives the method
                // name and sequence ID the reply has to echo.
                var input = new TCompactProtocol(new TMemoryBuffer(body.ToArray()));
                TMessage call = input.ReadMessageBegin();
                // The arguments are read only to move past them; their content is never checked.
                new TPurchaseService.purchaseFromGooglePlay_args().Read(input);
                var reply = new TMemoryBuffer();
                var output = new TCompactProtocol(reply);
                // The reply carries the call's name and SeqID with the Reply type, which the
                // Thrift client matches against its request.
                output.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
                new TPurchaseService.purchaseFromGooglePlay_result { Success = true }.Write(output);
                output.WriteMessageEnd();
                context.Response.OutputStream.Write(reply.GetBuffer());
                context.Response.Close();
            }
        }).Start();
        return listener;
    }

    // Null once the listener is closed.
    static HttpListenerContext Try(Func<HttpListenerContext> next)
    {
        // Any exception counts as closed, so a failure inside GetContext also ends the serving
        // loop.
        try { return next(); } catch (Exception) { return null; }
    }

    [Fact]
    public void APurchaseTheMarketPaysIsKeptUntilTheCheckSaysYesAndIsThenGrantedOnceWithTheBankClosed()
    {
        // The bank is the controller's only prototype; ShowBank opens it on the common tab for
        // common money.
        ScreenController screens = Screens(BankPrefab());
        PurchasableVirtualItem failed = null;
        // The handler records which item failed, so the wait below can stop once the check gives
        // up.
        ShopDescription.OnPurchaseFailed += (item, reason) => failed = item;
        screens.ShowBank(ScreenController.Transition2Bank.ShopCommon, Money.Type.Common);
        var bank = (BankScreen)screens.current;
        // Pressing the pack's button starts the purchase of the item behind its ShopProduct.
        Press(bank.uiPacks[0].button);
        PurchasableVirtualItem pack = bank.uiPacks[0].product.GetItem();

        // The market side of the purchase completes here; the asserts below show that no money
        // arrives until the check agrees.
        pack.PayForTestsOnly();

        // The receipt is kept until the check server answers.
        string key = KeyValueStorage.GetValue("INTERNAL_PURCHASES");
        Assert.Equal("pack_common_small", KeyValueStorage.GetValue(key + "ID"));
        Assert.Contains("pack_common_small", KeyValueStorage.GetValue(key + "JSON"));
        // No check server runs here, so the check ends without a yes.
        for (int i = 0; i < 500 && failed == null; i++)
        {
            // At most 500 rounds of one frame and 10 ms, about five seconds, for the failed check
            // to be reported.
            Frames.Step();
            Thread.Sleep(10);
        }
        // The failed check grants nothing: the fund stays at zero and the pack's balance at zero,
        // while the receipt stays stored.
        Assert.Same(pack, failed);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        Assert.Equal(0, pack.GetBalance());

        // At the next starts the garage checks the kept receipt with the bank closed, and the check says yes.
        using (HttpListener check = ConfirmingCheck())
            for (int start = 0; start < 2; start++)
            {
                // Each pass loads the Garage scene again, acting out one start of the game.
                UnityEngine.SceneManagement.SceneManager.LoadScene("Garage");
                Frames.Step();
                // The garage start reads car data from an InfoCarData component, so one is made in
                // every pass.
                Make("InfoCarData").AddComponent<InfoCarData>();
                var garage = Make("Garage", false).AddComponent<GarageInitializer>();
                // The garage gets a controller with one plain screen, the one it starts on.
                garage.screenController = Screens(Make("GarageMenu", false).AddComponent<IScreen>().gameObject);
                garage.startScreen = garage.screenController.linked_prefabs_screens[0];
                // Activated last, so the initializer wakes with its controller and start screen
                // already set.
                garage.gameObject.SetActive(true);
                // The stored key empties once the check's yes has been handled; up to about five
                // seconds are allowed, as above.
                for (int i = 0; i < 500 && KeyValueStorage.GetValue("INTERNAL_PURCHASES") != string.Empty; i++)
                {
                    Frames.Step();
                    Thread.Sleep(10);
                }
                // After the second start the fund is still 50000, so the receipt cleared in the
                // first start is not granted again.
                Assert.Equal(new Money(50000, 0), Settings.Instance.UpdateAndGetFund());
            }
    }

    static Touch Finger(TouchPhase phase, float x)
    {
        // One finger at height 360 with full pressure; only the phase and x change over the frames
        // of a drag.
        return new Touch { fingerId = 1, phase = phase, position = new Vector2(x, 360), pressure = 1 };
    }

    [Fact]
    public void DraggingAFingerAcrossTheGarageTurnsTheCameraAroundTheCar()
    {
        GameObject rig = Make("GarageCamera", false);
        Camera camera = Child<Camera>(rig);
        var mover = rig.AddComponent<GarageCameraMover>();
        // mainCamera is private and not serialized through any public member, so it is set by
        // reflection.
        typeof(GarageCameraMover).GetField("mainCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mover, camera);
        var view = rig.AddComponent<GarageFreeViewCameraController>();
        view.cameraMover = mover;
        // The car is at the origin, the point the camera turns around.
        view.pointOfInterest = Make("car").transform;
        rig.SetActive(true);
        // Two frames place the camera at its start, 5 units along negative x from the car.
        Frames.Run(2);
        Assert.Equal(new Vector3(-5, 0, 0), camera.transform.position);

        // Half the screen's width to the right turns the azimuth by half of its speed, 10.
        Input.touches = new[] { Finger(TouchPhase.Began, 320) };
        Frames.Step();
        Input.touches = new[] { Finger(TouchPhase.Moved, 960) };
        Frames.Step();
        Input.touches = new[] { Finger(TouchPhase.Ended, 960) };
        Frames.Step();
        Input.touches = new Touch[0];
        // Two seconds let the camera ease on to its new azimuth.
        Frames.RunFor(2f);

        // The start offset, 5 units along negative x, turned 5 degrees about the up axis: the turn
        // of 10 halved for half the screen.
        Vector3 expected = -(Quaternion.AngleAxis(5, Vector3.up) * Vector3.right) * 5;
        // A 0.05 tolerance allows for easing not fully settled; the position is printed when the
        // assert fails.
        Assert.True(Vector3.Distance(expected, camera.transform.position) < 0.05f, camera.transform.position.ToString());
    }

    [Fact]
    public void ACarsMaterialCopiesReachItsSetupersAndASetuperOfAHiddenPartKeepsItsMaterial()
    {
        // The car as its prefab holds it: the body with its setuper, and the glass that only a hidden part shows.
        GameObject car = Make("car", false);
        // Both materials use the Car shader, found by name.
        Material paint = new Material(Shader.Find("Car")), glass = new Material(Shader.Find("Car"));
        GameObject body = Make("body", true, car);
        body.AddComponent<MeshRenderer>().sharedMaterial = paint;
        var bodySetuper = body.AddComponent<MaterialSetuper>();
        // Each setuper points at the same material its renderer shares before the car wakes.
        bodySetuper.SetTargetMaterial(paint);
        // windows is made inactive, so its renderer is the hidden part that alone uses the glass
        // material.
        Make("windows", false, car).AddComponent<MeshRenderer>().sharedMaterial = glass;
        var glassSetuper = Make("glass", true, car).AddComponent<MaterialSetuper>();
        glassSetuper.SetTargetMaterial(glass);
        // Added last, and the car activated after it, so it wakes with every renderer and setuper
        // already in place.
        car.AddComponent<MaterialInstanceCreator>();
        car.SetActive(true);

        // The body's renderer now holds a copy that its setuper follows, while the glass setuper,
        // whose material only the inactive windows use, still holds the original.
        Material copy = body.GetComponent<MeshRenderer>().sharedMaterial;
        Assert.NotSame(paint, copy);
        Assert.Same(copy, bodySetuper.TargetMaterial);
        Assert.Same(glass, glassSetuper.TargetMaterial);
        // The copies go with the car.
        UnityEngine.Object.DestroyImmediate(car);
        // Unity's bool conversion is false for a destroyed object: the copy went with the car, the
        // original paint lives on.
        Assert.False(copy);
        Assert.True(paint);
    }

    // The garage's car: the shower loads the hatch as the garage prefab holds it, painted by its visual settings.
    CarShower Garage()
    {
        Make("InfoCarData").AddComponent<InfoCarData>();
        // CustomPresetInfo is null, so the car starts with no bought custom paint.
        var car = new NetworkModel.Car("hatch", 6, new UpgradeData2.UpgradeList(false).ToNetworkModel(), new List<NetworkModel.DragTime>(), 100) { CustomPresetInfo = null };
        Settings.Instance.profile.Cars.Add(car);
        // The hatch becomes the player's current car, the one the shower loads.
        Settings.Instance.profile.CurrentCar = "hatch";
        // Prefabs are held under an inactive holder: they wake only when copied.
        GameObject prefabs = Make("Prefabs", false);
        // The prototype is active under an inactive holder: it stays asleep, and its copies wake
        // active.
        GameObject prefab = Make("hatch", true, prefabs);
        prefab.AddComponent<CarVisual.CarVisual>();
        // One locator child for each wheel name in CarWheels.wheelToNodeName.
        foreach (string wheel in CarWheels.wheelToNodeName)
            Make("locator_" + wheel, true, prefab);
        // The body: its mesh, material and paint.
        GameObject paint = Make("paint", true, prefab);
        paint.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Car"));
        var body = paint.AddComponent<CarVisual.CarPaint>();
        Wire(body, "_staticPaintMap", paint.AddComponent<CarStaticPaintMap>());
        // A single triangle serves as the mesh for both the paint and the decal fill; their bounds
        // are a cube 2 units wide at the origin.
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
        Wire(body, "_carPaintFillMeshCompact", new CarCompactMesh(mesh, new Bounds(Vector3.zero, Vector3.one * 2)));
        Wire(body, "_decalFillMeshCompact", new CarCompactMesh(mesh, new Bounds(Vector3.zero, Vector3.one * 2)));
        // Handed under the path the shower loads the current car from.
        Resources.Hand("CarGarage/hatch", prefab);
        garage = true;
        // The clear coat library comes from the factory above instead of an asset.
        ClearCoatLibrary.SetCustomInstanceFactory(new ClearCoats());
        // The player's fame, which purchases report; the game keeps the one it makes.
        Resources.Hand("Fame", Make("Fame", true, prefabs).AddComponent<Fame>().gameObject);
        GameObject decals = Make("DecalLibrary", true, prefabs);
        // One pack holding one decal for 5 gold.
        var decal = new Decal();
        // Its price is 0 common and 5 gold, so the decals test shows 5 and needs exactly 5 gold;
        // the ID ends in 1, the short ID saved later.
        decal.Init(0, "decal000001", DecalDesc.DecalType.Image, "Decals/Icons/decal000001", 0, 1, new Money(0, 5));
        var pack = new DecalPack();
        pack.Init(null, "pack1", "Pack", new[] { decal });
        decals.AddComponent<DecalLibrary>().Init(new[] { pack });
        Resources.Hand("Decals/DecalLibrary", decals);
        // Location render settings are made beside the shower.
        Make("Location").AddComponent<LocationRenderSettings>();
        GameObject go = Make("CarShower", false);
        var shower = go.AddComponent<CarShower>();
        // Fading is off; three frames then let the shower load and show the car before a test goes
        // on.
        shower.withFading = false;
        shower.wheelRotation = go.AddComponent<WheelRotation>();
        go.SetActive(true);
        Frames.Run(3);
        return shower;
    }

    static UIToggle Toggle(GameObject parent, string name)
    {
        // The toggle gets a widget child and is parented under the given object, as a list
        // prototype holds it.
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        Child<UIWidget>(go);
        return go.AddComponent<UIToggle>();
    }

    [Fact]
    public void AStockPaintIsRefusedWithoutMoneyThenBoughtAndSaved()
    {
        GameObject go = Make("Customisation_stock", false);
        var stock = go.AddComponent<CustomizationStockScreen>();
        stock.carColor = Child<CarColorList>(go);
        // No stored list position, so the selection starts from the test's values.
        stock.carColor.savePosition = false;
        for (int i = 0; i < 3; i++)
            stock.carColor.toggles.Add(Toggle(stock.carColor.gameObject, "color" + i));
        stock.buyButton = Child<UIButton>(go);
        stock.commonPriceLabel = Child<UILabel>(go);
        stock.premiumPriceLabel = Child<UILabel>(go);
        stock.paintPrice = Child<PaintPrice>(go);
        // The hatch's stock paint costs 2000 common.
        stock.paintPrice.paintPrices.Add(new PaintPrice.PaintPriceData("hatch") { stockPrice = new Money(2000, 0) });
        // The screen object itself becomes a prototype; the copy pushed below is a different
        // object, so stock is reassigned.
        ScreenController screens = Screens(BankPrefab(), Make("LackOfMoneyPopup", false).AddComponent<GoToBank>().gameObject, go);
        // The garage car is built after the controller, so the screens find it when pushed.
        Garage();
        stock = screens.PushScreen<CustomizationStockScreen>();
        Frames.Step();
        // The white preset, for 2000 the player lacks.
        stock.carColor.presetId = 7;
        Frames.Step();
        // The button is enabled even without money; pressing it opens the lack-of-money popup.
        Assert.True(stock.buyButton.isEnabled);
        Press(stock.buyButton);
        Assert.IsType<GoToBank>(screens.current);
        // The refused purchase leaves the car on paint 6, the one it was created with.
        Assert.Equal(6, Settings.Instance.currentCar.PaintId);

        // Exactly the price is added, so the fund is zero after the purchase.
        Money.AddIt(new Money(2000, 0));
        Press(stock.buyButton);
        NetworkModel.Car car = Settings.Instance.currentCar;
        // The bought stock colour is saved as the custom preset, recording 7 as its origin; white
        // carries a green of 1.0.
        Assert.Equal(Settings.customPresetId, car.PaintId);
        Assert.Equal(7, car.CustomPresetInfo.OriginalPresetId);
        Assert.Equal(1.0, car.CustomPaint.G);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        // The saved profile keeps it.
        UnityEngine.Object.DestroyImmediate(Settings.Instance.gameObject);
        // A new settings object reads the profile that the purchase saved.
        Assert.Equal(7, Settings.Instance.GetMyCar("hatch").CustomPresetInfo.OriginalPresetId);
    }

    // A rim icon of the list as its prototype holds it.
    static GameObject RimIcon(GameObject parent, string name)
    {
        // Each icon has an animator, widget and toggle, and a RimListElement whose icon is a
        // texture child.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.AddComponent<Animator>();
        go.AddComponent<UIWidget>();
        go.AddComponent<UIToggle>();
        go.AddComponent<RimListElement>().icon = Child<UITexture>(go);
        return go;
    }

    [Fact]
    public void ARimIsRefusedWithoutMoneyThenBoughtAndSaved()
    {
        GameObject go = Make("Customisation_wheels", false);
        var wheels = go.AddComponent<CustomizationWheelsScreen>();
        // One camera point for the screen's placer.
        go.AddComponent<CameraPlacer>().CameraPoints.Add(new CameraPlacer.CameraPoint());
        GameObject wheelsRoot = Make("wheelsRoot", true, go);
        var rims = Child<RimList>(wheelsRoot);
        GameObject grid = Make("grid", true, rims.gameObject);
        // grid, centerOnChild, childProto and toggleSelector are private fields, linked by name.
        Wire(rims, "grid", grid.AddComponent<UIGrid>());
        Wire(rims, "centerOnChild", grid.AddComponent<UICenterOnChild>());
        Wire(rims, "childProto", RimIcon(grid, "rimIcon"));
        // A second icon named for the stock rim sits beside the prototype in the grid.
        RimIcon(grid, "rimIcon_Stock");
        Wire(rims, "toggleSelector", Child<ToggleSelector>(rims.gameObject));
        Wire(wheels, "rimList", rims);
        Wire(wheels, "wheelsRoot", wheelsRoot);
        WorkshopTests.Link(go, wheels);
        ScreenController screens = Screens(BankPrefab(), Make("LackOfMoneyPopup", false).AddComponent<GoToBank>().gameObject);
        Garage();
        // This screen is activated and OnPush called directly rather than pushed through the
        // controller.
        go.SetActive(true);
        wheels.OnPush();
        Frames.Step();
        // The custom-brand button is private; pressing it and then running three frames fills the
        // list before a rim is chosen.
        Press((UIButton)typeof(CustomizationWheelsScreen).GetField("nnsCustomBrandBtn", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wheels));
        Frames.Run(3);

        // The list holds the stock rim and the plain Spoke5; Mesh is a BBS rim.
        rims.SelectItem("Spoke5");
        Frames.Run(3);
        // The selection takes after three frames.
        Assert.Equal("Spoke5", rims.selectedRimId);
        var buy = (UIButton)typeof(CustomizationWheelsScreen).GetField("buyButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wheels);
        Assert.True(buy.isEnabled);
        Press(buy);
        Assert.IsType<GoToBank>(screens.current);
        // The refused purchase leaves the saved rim unchanged.
        Assert.NotEqual("Spoke5", Settings.Instance.currentCar.CustomWheelPaint.RimId);

        // 3000 common is the rim's price here: the fund is zero after buying it.
        Money.AddIt(new Money(3000, 0));
        Press(buy);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        UnityEngine.Object.DestroyImmediate(Settings.Instance.gameObject);
        // The rim survives a reload of the profile.
        Assert.Equal("Spoke5", Settings.Instance.GetMyCar("hatch").CustomWheelPaint.RimId);
    }

    [Fact]
    public void ACustomPaintWithAClearCoatIsRefusedWithoutGoldThenBoughtAndSaved()
    {
        GameObject go = Make("Customisation_custom", false);
        var custom = go.AddComponent<CustomizationCustomScreen>();
        custom.materialSelector = Child<CarMaterialList>(go);
        custom.materialSelector.savePosition = false;
        // Index 0 is gloss and index 1 metallic, matching the order of the toggles below.
        custom.materialSelector.materials.AddRange(new[] { ClearCoatType.GLOSS, ClearCoatType.METALLIC });
        custom.materialSelector.toggles.Add(Toggle(custom.materialSelector.gameObject, "gloss"));
        custom.materialSelector.toggles.Add(Toggle(custom.materialSelector.gameObject, "metallic"));
        WorkshopTests.Link(go, custom);
        // A custom colour costs 3000; the metallic coat 10 gold more.
        var price = new PaintPrice.PaintPriceData("hatch") { customPrice = new Money(3000, 0) };
        price.materialPrices.Add(new PaintPrice.PaintPriceData.MaterialPrice(ClearCoatType.METALLIC) { price = new Money(0, 10) });
        // paintPrice is not set in this test, so WorkshopTests.Link supplies it.
        custom.paintPrice.paintPrices.Add(price);
        ScreenController screens = Screens(BankPrefab(), Make("LackOfMoneyPopup", false).AddComponent<GoToBank>().gameObject, go);
        Garage();
        // 3000 covers the colour but not the 10 gold for the coat.
        Money.AddIt(new Money(3000, 0));
        custom = screens.PushScreen<CustomizationCustomScreen>();
        Frames.Step();

        // Green with the metallic coat (index 1) costs 3000 common and 10 gold.
        custom.colorPicker.color = Color.green;
        custom.materialSelector.selected = 1;
        Frames.Step();
        Assert.True(custom.buyButton.isEnabled);
        Press(custom.buyButton);
        Assert.IsType<GoToBank>(screens.current);
        // The bank opens on the gold tab, since gold is what is lacking.
        Assert.Equal(Money.Type.Premium, screens.GetScreen<BankScreen>().moneyType);

        // Adding the 10 gold lets the same press succeed and leaves the fund at zero.
        Money.AddIt(new Money(0, 10));
        Press(custom.buyButton);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        UnityEngine.Object.DestroyImmediate(Settings.Instance.gameObject);
        NetworkModel.Car car = Settings.Instance.GetMyCar("hatch");
        Assert.Equal(Settings.customPresetId, car.PaintId);
        // The coat is saved as its enum value and the colour as channels from 0 to 1.
        Assert.Equal((int)ClearCoatType.METALLIC, car.CustomPaint.Coat);
        Assert.Equal(new[] { 0.0, 1.0, 0.0 }, new[] { car.CustomPaint.R, car.CustomPaint.G, car.CustomPaint.B });
    }

    static GameObject DecalElement(GameObject parent, string name)
    {
        // Each element has an animator, a widget, and an icon texture child.
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.AddComponent<Animator>();
        go.AddComponent<UIWidget>();
        var element = go.AddComponent<DecalsListElement>();
        element.icon = Child<UITexture>(go);
        // The prefab holds an empty description, as the engine makes serialized classes.
        element.decalDesc = new CarVisual.CarDecalDesc();
        return go;
    }

    [Fact]
    public void ADecalPinchedToSizeIsRefusedWithoutGoldThenBoughtAndSaved()
    {
        GameObject go = Make("Customisation_decals", false);
        var screen = go.AddComponent<CustomizationDecalsScreen>();
        // Up to five decals on each side of the car.
        screen.LIMIT_DECALS_PER_SIDE = 5;
        GameObject list = Make("decalsList", true, go);
        screen.decalsList = list.AddComponent<DecalsList>();
        DecalPlacer placer = list.AddComponent<DecalPlacer>();
        placer.tapZone = Child<UIWidget>(list);
        // Each side's private scroll view field gets its own view with centring.
        foreach (string side in new[] { "leftScrollView", "rightScrollView", "topScrollView" })
        {
            var view = Child<UIScrollView>(list);
            view.gameObject.AddComponent<UICenterOnChild>();
            Wire(screen.decalsList, side, view);
        }
        // The prototype for decal icons, and a second element named for the add-new entry.
        screen.decalsList.childProto = DecalElement(list, "decal");
        DecalElement(list, DecalsList.ADD_NEW_DECAL);
        // Each side flag is a node with one camera point, linked to the screen's field of the same
        // name.
        foreach (string flag in new[] { "leftDecalsFlag", "rightDecalsFlag", "topDecalsFlag" })
        {
            GameObject view = Make(flag, true, go);
            view.AddComponent<CameraPlacer>().CameraPoints.Add(new CameraPlacer.CameraPoint());
            Wire(screen, flag, view);
        }
        WorkshopTests.Link(go, screen);
        WorkshopTests.Link(list, screen.decalsList);
        ScreenController screens = Screens(BankPrefab(), Make("LackOfMoneyPopup", false).AddComponent<GoToBank>().gameObject);
        Garage();
        go.SetActive(true);
        // Five frames to let the screen and its list wake and fill.
        Frames.Run(5);

        // The decal picked from the pack goes on the car's left side.
        var desc = new CarVisual.CarDecalDesc();
        desc.Init("pack1", "decal000001");
        screen.AddDecal(desc);
        Frames.Run(3);
        // The label shows the decal's 5 gold price; Trim allows for padding around it.
        Assert.Equal("5", screen.priceLabel.text.Trim());

        // Two fingers spread from 200 to 400 pixels apart double its size.
        Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(500, 360) }, new Touch { fingerId = 2, phase = TouchPhase.Began, position = new Vector2(700, 360) } };
        Frames.Step();
        // The second finger moves to 900, making them 400 apart, twice as far.
        Input.touches = new[] { new Touch { fingerId = 1, phase = TouchPhase.Stationary, position = new Vector2(500, 360) }, new Touch { fingerId = 2, phase = TouchPhase.Moved, position = new Vector2(900, 360) } };
        Frames.Step();
        Input.touches = new Touch[0];
        Frames.Step();
        // Scale 2, checked to three decimal places.
        Assert.Equal(2f, desc.scale, 3);

        Press(screen.buyButton);
        Assert.IsType<GoToBank>(screens.current);
        // CustomDecals stays null until a purchase succeeds.
        Assert.Null(Settings.Instance.currentCar.CustomDecals);

        // Exactly the 5 gold is added, so the fund ends at zero.
        Money.AddIt(new Money(0, 5));
        Press(screen.buyButton);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        UnityEngine.Object.DestroyImmediate(Settings.Instance.gameObject);
        // Exactly one decal on the left layer, its short ID 1 from decal000001.
        NetworkModel.Decal saved = Assert.Single(Settings.Instance.GetMyCar("hatch").CustomDecals.LeftLayer);
        Assert.Equal(1, saved.ShortDecalId);
        // The scale is saved times 1000: 2 becomes 2000.
        Assert.Equal(2000, saved.Scale);
    }
}
