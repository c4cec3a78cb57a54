/*
 * Adds to a screen's game object the mediator type listed for its type, or TvOSScreenMediator
 * otherwise, and initializes it with the screen and the remote's input controller.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Gives a screen the remote focus mediator made for its type, or the plain one.
/// </summary>
public static class TvOSInputScreenMediatorFactory
{
	static Dictionary<Type, Type> mediators = new Dictionary<Type, Type>
	{
		{ typeof(MapScreen), typeof(TvOSMapScreenMediator) },
		{ typeof(NewFameLevel), typeof(TvOSNewFameLevelMediator) },
		{ typeof(ResultScreen), typeof(TvOSResultScreenMediator) },
		{ typeof(SaveDataConflictScreen), typeof(TvOSSaveDataConflictMediator) },
		{ typeof(UndergroundPrizeScreen), typeof(TvOSUndergroundPrizeScreenMediator) },
		{ typeof(UndergroundScreen), typeof(TvOSUndergroundScreenMediator) },
		{ typeof(UpgradeScreen), typeof(TvOSUpgradeScreenMediator) },
		{ typeof(UpgradeShopShow), typeof(TvOSUpgradeShopShowMediator) },
		{ typeof(WorkshopScreen), typeof(TvOSWorkshopMediator) },
		{ typeof(GSOnScreenKeyboard), typeof(TvOSKeyboardMediator) },
	};

	public static void CreateMediatorForScreen(IScreen screen, TvOSInputController input)
	{
		Type type;
		// Matched by exact type: a subclass of a listed screen gets the plain mediator.
		if (!mediators.TryGetValue(screen.GetType(), out type))
			type = typeof(TvOSScreenMediator);
		// Each call adds another component, so a second call for one screen gives it two
		// mediators.
		var mediator = (TvOSScreenMediator)screen.gameObject.AddComponent(type);
		mediator.Init(screen, input);
	}
}
