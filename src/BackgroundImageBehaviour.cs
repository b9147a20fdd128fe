/*
 * Picks a random background texture from the current theme once a theme-loaded message arrives,
 * and copies it onto the camera's active render target before each render. Until a texture is set,
 * each pre-render while the game grid exists starts a coroutine that tries the pick again one
 * second later.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class BackgroundImageBehaviour : MonoBehaviour,IMessageObserver 
{
	/// <summary>
	/// Stays null until a theme reports an image count; while null, OnPreRender draws nothing.
	/// </summary>
	Texture backgroundTexture = null;
	
	public BackgroundImageBehaviour()
	{
		
	}
	
	// Use this for initialization
	void Awake () 
	{
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageThemeLoaded));
	}
	
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	
	#region Messages
	
	// messages
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type l_type = p_msg.GetType();
		if( l_type == typeof(MessageThemeLoaded) ) 
		{
			OnAssignThemeToObjects();
		}
	}
	
	#endregion
	
	
	// initialize
	void OnAssignThemeToObjects()
	{
		int l_backgroundImagesCount;

		// If the theme gives no count, the previously chosen texture is kept.
		if( ThemeManager.Instance.GetIntValue(ThemeStructure.BACKGROUND_IMAGES_COUNT,out l_backgroundImagesCount) ) 
		{
			// Adding 1 shifts the random result, so a result of 0 selects the image whose suffix
			// is "1".
			int l_imageIndex = GlobalUtils.GetRandom(0,l_backgroundImagesCount) + 1;
			string l_strNumber = l_imageIndex.ToString();

			backgroundTexture = ThemeManager.Instance.GetThemeTexture(ThemeStructure.BACKGROUND_IMAGE_PREFIX + l_strNumber);
		}
	}

	// called before the camera renders
	public void OnPreRender()
	{
		// If the background image is ready
		if(backgroundTexture != null) 
		{		
			// Fills the active render target with the texture before the scene is drawn over it.
			Graphics.Blit(backgroundTexture, RenderTexture.active);
		}
		else if(MahjongManager.Instance != null && MahjongManager.Instance.mahjongGrid != null) 
		{
			StartCoroutine(delayedBackgroundLoading());
		}
	}

	IEnumerator delayedBackgroundLoading()
	{
		// The one-second wait gives the theme time to be ready before the pick is retried.
		yield return new WaitForSeconds(1);
		OnAssignThemeToObjects();
	}

}
