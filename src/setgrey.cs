using UnityEngine;

/// <summary>
/// Greys out up to two sprites once, on Awake; nothing here restores colour.
/// </summary>
public class setgrey : MonoBehaviour {

	public UISprite a;
	public UISprite c;

	void Awake(){
		if (null != a)
		{
			a.SetGray(true);
		}
		if (null != c)
		{
			c.SetGray(true);
		}
	}

	// Use this for initialization
	void Start () 
	{
	
	}
	

	// Update is called once per frame
	void Update () 
	{
	
	}
}
