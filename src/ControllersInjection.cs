/*
 * Attaches car controllers that designers configure to each stage of the race's stage chain, and
 * adds required controllers to stages that lack them. Awake adds one to a static per-type count in
 * loaded for each listed controller, and OnDestroy takes it away again. Process then runs in Awake
 * or in Start, depending on doOnAwake. It walks the stages from Race.Instance.stage along next and
 * hands each matching entry to that stage, either directly or through a new ControllerGenerator.
 * CheckForRequiredControllers walks the chain separately and gives stages a "player" controller
 * for each required type that is neither counted in loaded nor already present.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public
class
ControllersInjection
:
MonoBehaviour
{
	/// <summary>
	/// One designer entry that pairs a stage with a controller; settuped marks it as used, so a
	/// repeated Process call never adds it a second time.
	/// </summary>
	[Serializable]
	public class
	Controller
	{
		public Stage 		stage;
		public CarController	ctrl;
		//it is done so, in order not to be seen by designers
		internal bool		settuped;
	}

	public enum
	Stage
	{
		Welcome,
		Countdown,
		Race,
		RaceOver
	}
	/// <summary>
	/// Maps each Stage value to the stage class it stands for; Process compares the result with
	/// stage.GetType() by exact type, so a subclass of a mapped stage never matches.
	/// </summary>
	private static Dictionary<Stage, Type>
	mapper = new Dictionary<Stage, Type>()
	{
		{ Stage.Welcome,  	typeof(Welcome)  	},
		{ Stage.Countdown, 	typeof(Countdown) 	},
		{ Stage.Race, 		typeof(RaceStage)	},
		{ Stage.RaceOver, 	typeof(RaceOver)	},
	};

#pragma warning disable 649
	/// <summary>
	/// Copied into a new list for each generator that Process creates.
	/// </summary>
	public List<string>	generationNames;
#pragma warning restore 649

	/// <summary>
	/// 
	/// dictionary with values of the following type:
	/// val._1:		manadatory:	a flag of mandatory injection
	/// val._2:		type:		typeof(ControllerType)
	/// </summary>
	private static Dictionary<Type, List<Tuple<bool, Type>>>
	requiredMap = new Dictionary<Type, List<Tuple<bool, Type>>>
	{
		{
			typeof(Welcome),
			new List<Tuple<bool, Type>>
			{
				Tuple.Create(true, typeof(RaceStatsEventController))
			}
		},
		{
			typeof(RaceStage),
			new List<Tuple<bool, Type>>
			{
				Tuple.Create(true, typeof(RaceStatsEventController))
			}
		},
		{
			typeof(RaceOver),
			new List<Tuple<bool, Type>>
			{
				Tuple.Create(true, typeof(RaceStatsEventController))
			}
		},
	};

	/// <summary>
	/// Live counts of controllers listed by injectors, per type; only types seeded here are
	/// tracked, and a count above zero makes the required check skip that type.
	/// </summary>
	private static Dictionary<Type, int>
	loaded = new Dictionary<Type, int>{{typeof(RaceStatsEventController), 0},};


	/// <summary>
	/// When set, Process does nothing if LevelsSequence reports the current level as complete.
	/// </summary>
	public	bool				onlyIfNotCompleted;
	public  bool				doOnAwake;

	/// <summary>
	/// Entries added straight to the matching stage's controllers.
	/// </summary>
	[HideInInspector]
	public	List<Controller>	controllers;
	/// <summary>
	/// Entries gathered into a ControllerGenerator created for the matching stage.
	/// </summary>
	[HideInInspector]
	public 	List<Controller> 	generator;


	private void
	Process(List<CarController> ctrls, StageBase stage)
	{
		Process(ctrls, stage, controllers);
	}

	/// <summary>
	/// Because used entries are skipped, each entry goes only to the first matching stage in chain
	/// order.
	/// </summary>
	private void
	Process(List<CarController> ctrls, StageBase stage, List<Controller> source)
	{
		Type stageType = stage.GetType();
		foreach (Controller ctrl in source)
			if ((ctrl.settuped == false) && (mapper[ctrl.stage].Equals(stageType)))
			{
				ctrl.settuped = true;
				ctrls.Add(ctrl.ctrl);
			}
	}

	/// <summary>
	/// Adds value to the count of each entry's controller type, if that type is tracked; two
	/// RaceStatsEventController entries make the count 2 in Awake and 0 again after OnDestroy.
	/// </summary>
	private void
	UpdateLoaded(List<Controller> ctrls, int value)
	{
		foreach (Controller c in ctrls)
		{
			int num = 0;
			Type type = c.ctrl.GetType();
			if (loaded.TryGetValue(type, out num))
				loaded[type] = num + value;
		}
	}

	private void
	Awake()
	{
		UpdateLoaded(controllers, 1);
		UpdateLoaded(generator, 1);

		if (doOnAwake)
			Process();
	}
	/// <summary>
	/// Reverses the counting done in Awake.
	/// </summary>
	private void
	OnDestroy()
	{
		UpdateLoaded(controllers, -1);
		UpdateLoaded(generator, -1);
	}
	private void
	Start()
	{
		if (doOnAwake == false)
			Process();
	}
	private void
	Process()
	{
		if (onlyIfNotCompleted && LevelsSequence.LevelIsComplete(Settings.Instance.levelData.name))
			return;

		Race		race = Race.Instance;
		StageBase	stage = race.stage;

		for (;stage != null; stage = stage.next)
		{
			// First pass adds matching entries straight to the stage's own controllers; the second
			// pass below collects the matching entries of the generator list.
			Process(stage.controllers, stage);

			List<CarController>	ctrls = new List<CarController>();
			Process(ctrls, stage, generator);
			// A generator is made only when at least one generator entry matched this stage; it is
			// parented under this object and registered in stage.generators.
			if (ctrls.Count > 0)
			{
				ControllerGenerator gen = new GameObject("Generator_for_" + stage.name).AddComponent<ControllerGenerator>();
				gen.transform.parent 	= 	gameObject.transform;
				gen.toGenerate			= 	ctrls;
				gen.names				= 	new List<string>(generationNames);
				stage.generators.Add(gen);
			}
		}
	}


	public static void
	CheckForRequiredControllers(StageBase stage)
	{
		Process(stage, requiredMap);
	}


	/// <summary>
	/// The required dictionary lives for the whole call, so one instance per controller type is
	/// shared by every stage; Welcome, RaceStage and RaceOver all list RaceStatsEventController, so
	/// the instance made for the first of them is added to the later ones as well.
	/// </summary>
	private static void
	Process(StageBase stage, Dictionary<Type, List<Tuple<bool, Type>>> controllersMap)
	{
		Dictionary<Type, CarController>
		required = new Dictionary<Type, CarController>();

		while (stage != null)
		{
			// skip the stage if there is no required map for it
			List<Tuple<bool, Type>> 	list;
			if (controllersMap.TryGetValue(stage.GetType(), out list) == false)
			{
				stage = stage.next;
				continue;
			}


			// The entry's flag is compared with Race.IsRace(), so an entry flagged true applies
			// only when IsRace returns true.
			foreach (Tuple<bool, Type> val in list)
			{
				// skip if this entry is not suitable
				if (val._1 != Race.IsRace())
					continue;

				Type ctrlType = val._2;
				// if the controller is loaded already - skip
				int num = 0;
				if (loaded.TryGetValue(ctrlType, out num) && (num > 0))
					continue;


				// A controller of the exact type named "player" already fulfils the requirement;
				// one with another carName is cloned as a template instead.
				CarController ctrl = stage.controllers.Find(item => item.GetType().Equals(ctrlType));
				if (ctrl != null && ctrl.carName == "player")
					continue;


				// try to get already created controller of the same specified type
				CarController instance;
				if (required.TryGetValue(ctrlType, out instance) == false)
				{
					if (ctrl)
					{
						GameObject go 	=	GameObject.Instantiate(ctrl.gameObject) as GameObject;
						instance		=	go.GetComponent(ctrlType)	as	CarController;
					}
					else
					{
						// With no template, the controller is added to a bare new GameObject.
						instance = new GameObject("_required_controller").AddComponent(ctrlType) as CarController;
					}

					required[ctrlType]	=	instance;
					// Unity's bool conversion makes this true when the cast gave null, for example
					// when the type is not a CarController.
					if (instance == false)
						Debug.LogError("Invalid car controller type + " + ctrlType.ToString());
					else
						instance.carName		= "player";
					// Instances are created inactive; a RaceStatsEventController also gets
					// EmitOnActivate set.
					instance.gameObject.SetActive(false);

					RaceStatsEventController c = instance	as	RaceStatsEventController;
					if (c)
						c.EmitOnActivate = true;
				}

				if (instance == false)
					continue;

				stage.controllers.Add(instance);
			}

			stage = stage.next;
		}
	}
}
