/*
 * Builds a batch of synthetic ladder opponents and writes it to a file when the component starts.
 * Race times are spread between fastes and slowest, and for each time a car and upgrade quota is
 * picked, from the race table with probability raceOpponentProbability and otherwise from the
 * standard one. Each record gets a random nickname, drag times for every distance, a rating and a
 * visual preset. It is serialized as the payload of a RaceDetails entry. All entries go into one
 * BatchImport written with the Thrift compact format to saveName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.cyrevex.dragracing.protocol.ladder;
using Thrift.Transport;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RecordsGenerator : MonoBehaviour
{
    public float fastes = 22.2f;
    public float slowest = 38.14f;
    public int recordsNum = 10000;
    public string raceName = "Slalom3_flat";
    public float raceOpponentProbability = 0.3f;
    public string saveName = "online_ladder_opponents.batch";

    private void Start()
    {
        var nicknames = new List<string>();
        var symbols = new[] { '\n', '\r' };
        // The path is relative to the working directory; each line becomes one nickname with
        // trailing CR and LF removed.
        using (StreamReader sr = new StreamReader("NetworkModel/nicknames.csv")) 
        {            
            var line = sr.ReadLine();
            while (line != null) 
            {
                nicknames.Add(line.TrimEnd(symbols));
                line = sr.ReadLine();
            }
        }

        float dif = slowest - fastes;
        {
            var raceId = (new List<string>(Opponents.Distance.Names)).FindIndex(s => { return s == raceName; }); 
            {
                var detailsList = new List<RaceDetails>();
                for (int i = 0; i < recordsNum; ++i)
                {
                    // The square root packs the records toward the slow end. With the defaults,
                    // record 0 is 22.2 s, the last is 38.14 s, and the middle one is about 33.47
                    // s, so half the records fall in the slowest 30 percent of the range.
                    var time = fastes + dif * Mathf.Sqrt((float)i / (recordsNum - 1));
                    Tuple<Opponents.Car, Opponents.Quota, int> aQuota = null;
                    bool isRaceQuota = false;
                    if (UnityEngine.Random.Range(0.0f, 1.0f) < raceOpponentProbability)
                    {
                        var raceQuotas = Opponents.RaceInstance.GetCarsForTime(time, raceId, 0, 17, 0.0f, 1.1f, true);
                        if ((raceQuotas != null) && (raceQuotas.Count > 0))
                        {
                            aQuota = raceQuotas.Random();
                            isRaceQuota = true;
                        }
                    }
                    // The standard table is tried when the race roll failed or the race table had
                    // nothing for this time; the entry is skipped with a warning when both give
                    // nothing.
                    if (aQuota == null)
                    {
                        aQuota = Opponents.Instance.GetCarsForTime(time, raceId, 0, 17, 0.0f, 1.1f, true).Random();
                        isRaceQuota = false;
                    }
                    if (aQuota == null)
                    {
                        Debug.LogWarning("Unable find quota for requested time: " + time);
                    }
                    else
                    {
                        var upgrade = new UpgradeData2.UpgradeList(isRaceQuota);
                        var upgrade2 = upgrade.MaxUpgrades();

                        //DragTime
                        var r = new List<NetworkModel.DragTime>();
                        for (int k = 0; k < Opponents.Distance.Lengths.Length; ++k)
                        {
                            // Only the first of the four time slots is filled, from the quota's
                            // overall value for that distance.
                            var dragTime = new NetworkModel.DragTime(new List<double>(new double[] { 0, 0, 0, 0 }));
                            dragTime.TypeTime[0] = (isRaceQuota ? Opponents.RaceInstance : Opponents.Instance).GetTime(aQuota._1.Name, k, aQuota._2.overallValue);
                            r.Add(dragTime);
                        }

                        // The rating comes from the quarter and half distance times computed
                        // above.
                        var rating = Opponents.GetRating((float)r[Opponents.Distance.Quart].TypeTime[0], (float)r[Opponents.Distance.Half].TypeTime[0]);
                        var presetId = GetPresetId(aQuota._1.Name, isRaceQuota);
                        var carModel = new NetworkModel.Car(aQuota._1.Name, presetId, upgrade2.ToNetworkModel(), r, rating);
                        var race = new NetworkModel.RaceInfo(new List<NetworkModel.RaceOpperation>());
                        var player = new NetworkModel.OnlineOpponentInfo(nicknames.Random(), carModel, race, string.Empty);
                        var d = new RaceDetails();
                        // Seconds become whole milliseconds: 22.2 gives 22200.
                        d.RaceTimeInMillis = (int)(time * 1000);
                        d.Payload = TMemoryBuffer.SerializeCompact(player);
                        detailsList.Add(d);
                    }
                }

                {
                    var m = new BatchImport();
                    m.OpponentRaceDetails = detailsList;

                    {
                        var bytes = TMemoryBuffer.SerializeCompact(m);

                        File.WriteAllBytes(saveName, bytes);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans the presets in a circle from a random start. A race car stops at the first RaceOnly
    /// preset and otherwise keeps the last UseInRandom one it passed. Any other car stops at the
    /// first UseInRandom preset. If the scan completes, the remembered preset is used, which is the
    /// start when none matched. With four presets, start 2 and only preset 3 marked UseInRandom, a
    /// non-race car gets index 3. The default id 1 is kept when there are no settings or presets.
    /// </summary>
    private int GetPresetId(string carName, bool raceCar)
    {
        CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(carName, true);
        int presetId = 1;
        if (settings != null && settings.Presets.Count > 0)
        {
            int preset0 = UnityEngine.Random.Range(0, settings.Presets.Count);
            int i;
            int preset = preset0;
            for (i = 0; i < settings.Presets.Count; ++i)
            {
                var item = settings.Presets[(preset0 + i) % settings.Presets.Count];
                if (raceCar)
                {
                    if (item.RaceOnly)
                    {
                        break;
                    }
                }
                if (item.UseInRandom)
                {
                    preset = (preset0 + i) % settings.Presets.Count;
                    if (!raceCar)
                    {
                        break;
                    }
                }
            }
            int index = i != settings.Presets.Count ? (preset0 + i) % settings.Presets.Count : preset;
            presetId = settings.Presets[index].Id;
        }
        return presetId;
    }

    private void Update()
    {
    }
}
