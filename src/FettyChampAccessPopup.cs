using com.cyrevex.dragracing.api.greetings;
using com.cyrevex.dragracing.downloadable;
using com.cyrevex.dragracing.protocol.quests;
using UnityEngine;



public class FettyChampAccessPopup : IScreen
{
    [SerializeField]
    private UITexture personFettyTexure;

    [SerializeField]
    private UITexture personMontyTexure;

    void Start()
    {
    }
	
	void Update ()
	{
	
	}
	
}
