/*
 * Screen holding two serialized character textures and no behaviour of its own.
 */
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
