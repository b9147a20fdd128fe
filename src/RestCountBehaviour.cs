/*
 * Keeps a pool of ten small textured quads that show a tile's rest count next to a partially
 * selected tile. A partial-selection message claims a free quad, places it at the tile's grid
 * position and marks it ready to be activated. Every frame, Update hands the grid to each quad's
 * updateCurrentState. The two static delegates registered on each quad fade it in, set its UVs
 * from the rest count and show it, then fade it out and free the slot. Initialization, theme and
 * destroy messages build, retexture and free the pool; the quads are built once and then reused.
 */
using UnityEngine;

public class RestCountBehaviour : MonoBehaviour, IRendering, IMessageObserver 
{
	/// <summary>
	/// Ten pooled quads. Null before the first initialization and after OnDestroyObjects, and
	/// Update skips while it is null.
	/// </summary>
	MahjongRenderingComponent[] dynamicBoards;
	
	/// <summary>
	/// Geometry of one quad: four vertices and six triangle indices. FillStaticArrays fills these,
	/// and the same arrays are passed to every pooled quad.
	/// </summary>
	Vector3[]		arrayVerticesRestCountsStatic = new Vector3[4];
	Vector3[]		arrayNormalsRestCountsStatic = new Vector3[4];
	Color32[]		arrayColorsRestCountsStatic = new Color32[4];
	int[]			arrayTrianglesRestCountsStatic = new int[6];
	
	/// <summary>
	/// A fade coefficient above START_SHOWING starts the fade-in, which lasts FADE_DURATION of the
	/// coefficient. For example, a coefficient of 1.2 gives alpha (1.2 - 1.0) / 0.4 = 0.5.
	/// </summary>
	const float		START_SHOWING = 1.0f;
	const float		FADE_DURATION = 0.4f;
	bool			isInitialized = false;
	
	/// <summary>
	/// Size of one rest-count cell in the tile atlas; updateBoardRenderingComponentsUVs adds it to
	/// a base corner to get the other three corners.
	/// </summary>
	public const float	U_INC = 0.107421875f;
	public const float	V_INC = 0.14648438f;
	/// <summary>
	/// Base atlas corners. U4/V4 are used when the rest count is 4, and U2/V2 for any other count.
	/// </summary>
	const float		U2 = 0.64453125f;
	const float		U4 = 0.859375f;
	const float		V2 = 0.12109375f;
	const float		V4 = 0.12109375f;
	
	public RestCountBehaviour()
	{
		
	}
	
	// Use this for initialization
	void Awake () 
	{
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageDestroyGameObjects));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageMahjongEventNewTilePartiallySelected));
		
	}
	
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		if( dynamicBoards != null ) 
		{
			MahjongManager l_mahjongManager = MahjongManager.Instance;
			// The bound of 10 matches the pool size set in OnInitializeObjects.
			for(int l_i = 0;l_i < 10; ++l_i) 
			{
				dynamicBoards[l_i].updateCurrentState(l_mahjongManager.mahjongGrid);
			}
		}
	}
	
	#region Messages
	
	// messages
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type l_type = p_msg.GetType();
		// Dispatch is by exact runtime type, so a subclass of these messages would be ignored.
		if( l_type == typeof(MessageMahjongEventNewTilePartiallySelected) ) 
		{
			MessageMahjongEventNewTilePartiallySelected l_msg = p_msg as MessageMahjongEventNewTilePartiallySelected;
			OnNewTilePartiallySelected(l_msg.tile);
		}
		else if( l_type == typeof(MessageInitializeGameComponents) ) 
		{
			OnInitializeObjects();
		}
		else if( l_type == typeof(MessageUpdateObjectsUsingTheme) ) 
		{
			OnAssignThemeToObjects();
		}
		else if( l_type == typeof(MessageDestroyGameObjects) ) 
		{
			OnDestroyObjects();
		}
	}
	
	#endregion
	
	// initialize
	public void OnInitializeObjects()
	{
		// Meshes and materials are built once (again after OnDestroyObjects); later initializations
		// only hide the pooled quads and reapply the theme.
		if( !isInitialized ) 
		{
			// Each component is built without its first two constructor arguments and only gets
			// its mesh in createGameObject below.
			dynamicBoards = new MahjongRenderingComponent[10];
			
			for(int l_i=0;l_i<10;++l_i) 
			{
				dynamicBoards[l_i] = new MahjongRenderingComponent(null,null);
			}
			

			
			// fill arrays
			FillStaticArrays();
			
			
			for(int l_i=0;l_i<10;++l_i) 
			{
				//Material
				Material l_materialRestCounts = new Material(Shader.Find("Mahjong-SingleUV-Bumped"));
				// Alpha starts at full white; the on delegate later drives the fade through this
				// colour.
				l_materialRestCounts.SetColor("_Color",Color.white);
				// Queue 3028 draws these quads after lower queues, including the shadow mesh at
				// 3012.
				l_materialRestCounts.renderQueue = 3028;
				
				// The on and off delegates passed here are the functions that fade, show and hide
				// this quad.
				dynamicBoards[l_i].createGameObject("dynamic rest count",
				                                    l_materialRestCounts, 
				                                    gameObject, 
				                                    2, // xCount 
				                                    2, // yCount 
				                                    4, // zCount 
				                                    true, // useNormals 
				                                    arrayVerticesRestCountsStatic, // arrayVertices 
				                                    arrayNormalsRestCountsStatic, // arrayNormals 
				                                    arrayColorsRestCountsStatic, // arrayColors 
				                                    null, // arrayUVDiffuse 
				                                    null, // arrayUVSpecular 
				                                    null, // arrayUVNormal
				                                    arrayTrianglesRestCountsStatic, // arrayTriangles
				                                    null,
				                                    null,
				                                    null,
				                                    null,
				                                    null,
				                                    null,
				                                    delegatePartiallySelectedOnUpdate, 
				                                    delegatePartiallySelectedOffUpdate, 
				                                    null,
				                                    null,
				                                    null,
				                                    null
				                                    );

				
				// New quads start hidden. A quad counts as free when it is inactive and not marked
				// ready.
				dynamicBoards[l_i].gameObject.SetActive(false);
			}
			
		}
		else 
		{
			// On re-initialization all quads are hidden again, so every slot becomes free.
			for(int l_i=0;l_i<10;++l_i) 
			{
				dynamicBoards[l_i].gameObject.SetActive(false);
			}
		}
		
		// The theme is reapplied on every initialization, including reuse of an existing pool.
		OnAssignThemeToObjects();
		isInitialized = true;
	}
	
	// initialize
	public void OnAssignThemeToObjects()
	{
		// destroyed quads get the theme when they are built again
		if( dynamicBoards == null ) 
		{
			return;
		}
		// texture
		Texture textureAtlas = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
		// Both the diffuse and the bump atlas of the tiles are used, so the rest-count cells come
		// from the tile textures.
		Texture textureAtlasBump = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BUMP);
		for(int l_i=0;l_i<10;++l_i) 
		{
			dynamicBoards[l_i].material.SetTexture("_MainTex",textureAtlas);
			dynamicBoards[l_i].material.SetTexture("_BumpMap",textureAtlasBump);
		}
	}

	// add dynamic rest count
	void OnNewTilePartiallySelected(int p_tile)
	{
		MahjongManager l_mahjongManager = MahjongManager.Instance;
		MahjongGrid l_mahjongGrid = l_mahjongManager.mahjongGrid;
		
		// look for an avalaible dynamic rest count
		MahjongRenderingComponent l_availableMesh = null;
		
		bool l_noNeedToChooseAnotherOne = false;
		// If a quad already shows this tile or is waiting to be shown, no second one is claimed.
		for(int l_i = 0;l_i < 10; ++l_i) 
		{
			MahjongRenderingComponent l_currentBoard  = dynamicBoards[l_i];
			if( l_currentBoard.tile1 == p_tile ) 
			{
				if( l_currentBoard.isReadyToBeActivated || l_currentBoard.gameObject.activeSelf ) 
				{
					l_noNeedToChooseAnotherOne = true;
					break;
				}
			}
		}
		
		// no need to add it
		if( !l_noNeedToChooseAnotherOne ) 
		{
			// Takes the first free slot: not waiting for activation and not active.
			for(int l_i = 0;l_i < 10; ++l_i) 
			{
				MahjongRenderingComponent l_currentBoard  = dynamicBoards[l_i];
				if( !l_currentBoard.isReadyToBeActivated  && !l_currentBoard.gameObject.activeSelf ) 
				{
					l_availableMesh = l_currentBoard;
					break;
				}
			}
			
			// All ten slots are busy; the request is only logged and dropped.
			if( l_availableMesh == null ) 
			{
				// should not happen
				Debug.Log("No room into rest counts dynamic containers");
			}
			else 
			{
				// Both tile fields hold the same tile because the quad belongs to a single tile.
				l_availableMesh.resetState();
				l_availableMesh.tile1 = p_tile;
				l_availableMesh.tile2 = p_tile;
				l_availableMesh.timeOfCreation = MahjongManager.Instance.GetCurrentTime();
				l_availableMesh.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED;
				
				// get coordinates
				float l_xInc = l_mahjongManager.l_xInc;
				float l_yInc = l_mahjongManager.l_yInc;
				float l_zInc = l_mahjongManager.l_zInc;
				float l_xStart = l_mahjongManager.l_xStart;
				float l_yStart = l_mahjongManager.l_yStart;
				float l_zStart = l_mahjongManager.l_zStart;
				
				// World position is start plus increment times the grid coordinate. For example,
				// xStart -10, xInc 2 and grid x 3 give -4.
				float l_x = l_xStart + l_xInc * l_mahjongGrid.getXOfTileAt(p_tile);
				float l_y = l_yStart + l_yInc * l_mahjongGrid.getYOfTileAt(p_tile);
				float l_z = l_zStart + l_zInc * l_mahjongGrid.getZOfTileAt(p_tile);
				
				
				// add rest count at the right position
				l_availableMesh.addInstanceWithoutUpdatingMesh(	l_mahjongGrid, 
				                                                p_tile, 
				                                                0,	
				                                                new Vector3(l_x,l_y,l_z),
				                                                dummy);
				
				l_availableMesh.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
				
				// The tile position is kept on the quad in userFloat1 to userFloat3.
				l_availableMesh.userFloat1 = l_x;
				l_availableMesh.userFloat2 = l_y;
				l_availableMesh.userFloat3 = l_z;
				
				// The quad stays hidden; the ready flag tells the on delegate to activate it once
				// the fade starts.
				l_availableMesh.gameObject.SetActive(false);
				l_availableMesh.isReadyToBeActivated = true;
				l_availableMesh.isManageActiveToFalse = true;
			}
		}
	}
	
	// destroy
	public void OnDestroyObjects()
	{
		if( dynamicBoards != null ) 
		{
			// Frees every quad; the pool is then dropped so that Update and theme changes skip it.
			for(int l_i=0,l_numChildren = dynamicBoards.Length;l_i < l_numChildren; ++l_i) 
			{
				dynamicBoards[l_i].freeMemory();
			}
			// the next initialization builds the quads again
			dynamicBoards = null;
			// Clearing the flag makes the next initialization build new quads and arrays.
			isInitialized = false;
		}
	}


    /// <summary>
    /// Builds one flat, white quad facing -Z at z = -2, centred on its origin. It is 1.2 tile
    /// increments wide and high; with xInc 2 the x corners are -1.2 and 1.2. The two triangles
    /// 0-2-1 and 1-2-3 cover the square.
    /// </summary>
    private void FillStaticArrays()
    {
        for (int l_i = 0; l_i < 4; ++l_i)
        {
            arrayNormalsRestCountsStatic[l_i].Set(0, 0, -1);
        }

        Color32 l_colorToBeUsed = new Color32(255, 255, 255, 255);
        for (int l_i = 0; l_i < 4; ++l_i)
        {
            arrayColorsRestCountsStatic[l_i] = l_colorToBeUsed;
        }

        // Needs MahjongManager.Instance to exist, since the quad size follows the tile spacing.
        float l_xHInc = MahjongManager.Instance.l_xInc * 0.6f;
        float l_yHInc = MahjongManager.Instance.l_yInc * 0.6f;

        arrayVerticesRestCountsStatic[0].Set(-l_xHInc, l_yHInc, -2);
        arrayVerticesRestCountsStatic[1].Set(l_xHInc, l_yHInc, -2);
        arrayVerticesRestCountsStatic[2].Set(-l_xHInc, -l_yHInc, -2);
        arrayVerticesRestCountsStatic[3].Set(l_xHInc, -l_yHInc, -2);

        arrayTrianglesRestCountsStatic[0] = 0;
        arrayTrianglesRestCountsStatic[1] = 2;
        arrayTrianglesRestCountsStatic[2] = 1;
        arrayTrianglesRestCountsStatic[3] = 1;
        arrayTrianglesRestCountsStatic[4] = 2;
        arrayTrianglesRestCountsStatic[5] = 3;
    }

	/// <summary>
	/// Keeps alpha at 0 until the coefficient passes START_SHOWING, then ramps it up to 1. The
	/// first frame that shows the quad writes its UVs, rebuilds the mesh and activates it. While
	/// the tile is not associated, the latest coefficient and alpha are stored for the fade-out.
	/// Otherwise the fade-out delegate runs at once with the same coefficient.
	/// </summary>
	private static void delegatePartiallySelectedOnUpdate(	float p_coef, 
                                                            Material p_material,
	                                                        MahjongRenderingComponent p_parentBoard,
	                                                       	MahjongRenderingComponent p_currentBoard,
	                                                       	MahjongRenderingComponent p_child,
	                                                       	MahjongGrid p_mahjongGrid
	                                                      ) 
	{

		float l_cf = 0;
		if( p_coef > START_SHOWING ) 
		{
			// For example, a coefficient of 1.3 gives min(1, 0.3 / 0.4) = 0.75.
			l_cf = Mathf.Min(1.0f,(p_coef - START_SHOWING) / FADE_DURATION);
			// update alpha
			p_material.SetColor("_Color",new Color(1,1,1,l_cf));
			
			// we did not yet activated
			if( p_currentBoard.isReadyToBeActivated ) 
			{
				// update uvs 
				updateBoardRenderingComponentsUVs(p_mahjongGrid,p_currentBoard.tile1,0,p_currentBoard.diffuse,p_currentBoard.bump,p_currentBoard.tangents);
				p_currentBoard.updateMesh (MahjongRenderingComponent.UpdateMesh.FULL);
				
				// The quad's own material colour is set to transparent white just before it is
				// shown.
				p_currentBoard.material.color = new Color(1,1,1,0);
				
				p_currentBoard.gameObject.SetActive(true);	
				// Clearing the ready flag makes the UV setup and activation run only once per
				// claim.
				p_currentBoard.isReadyToBeActivated = false;
			}
		}
		
		if( !p_mahjongGrid.isTileAssociated(p_currentBoard.tile1)) 
		{
			// userFloat4 and userFloat5 carry the last coefficient and alpha into
			// delegatePartiallySelectedOffUpdate.
			p_currentBoard.userFloat4 = p_coef;
			p_currentBoard.userFloat5 = l_cf;
		}
		else 
		{
			delegatePartiallySelectedOffUpdate(p_coef,p_material,p_parentBoard, p_currentBoard, null, p_mahjongGrid);
		}
	}
	
	/// <summary>
	/// Fades the quad out from the alpha stored by the on delegate. l_cf is the distance of the
	/// coefficient from 0.5 divided by 0.4. With a stored alpha of 1, a coefficient of 0.7 gives
	/// l_cf 0.5 and alpha 0.5. A coefficient of 0.9 gives l_cf 1, alpha 0, and the quad is hidden.
	/// </summary>
	private static void delegatePartiallySelectedOffUpdate(	float p_coef, 
                                                            Material p_material,
	                                                        MahjongRenderingComponent p_parentBoard,
	                                                       	MahjongRenderingComponent p_currentBoard,
	                                                       	MahjongRenderingComponent p_child,
	                                                       	MahjongGrid p_mahjongGrid
	                                                      ) 
	{

		float l_cf = Mathf.Abs(p_coef - 0.5f) / FADE_DURATION;
		// Clamps the scaled alpha to the range 0 to 1, because l_cf above 1 would otherwise make
		// it negative.
		float l_cf1 = Mathf.Min(1, Mathf.Max( 0, p_currentBoard.userFloat5 * (1 - l_cf)));
		p_material.SetColor("_Color",new Color(1,1,1,l_cf1));
		
		// The quad is hidden if it never reached the showing point, or once l_cf reaches 1 (alpha 0).
		// Clearing the stored values lets the slot be chosen again.
		if (p_currentBoard.userFloat4 < START_SHOWING || l_cf >= 1) 
		{			
			p_currentBoard.isReadyToBeActivated = false;
			p_currentBoard.gameObject.SetActive(false);
			p_currentBoard.userFloat4 = 0;
			p_currentBoard.userFloat5 = 0;
		}
	}
	
	#region uv update 
	
	/// <summary>
	/// Writes four consecutive UV, bump-UV and tangent entries starting at p_instanceIndex, so each
	/// array needs room for p_instanceIndex + 4 entries. The corner order is (u,v), (u+U_INC,v),
	/// (u,v+V_INC), (u+U_INC,v+V_INC), which matches the vertex order from FillStaticArrays. Every
	/// tangent points along +X.
	/// </summary>
	private static void updateBoardRenderingComponentsUVs(MahjongGrid p_mahjongGrid, 
	                                                      int p_tileIndex, 
	                                                      int p_instanceIndex,
	                                                      Vector2[] p_diffuse,
	                                                      Vector2[] p_bump,
	                                                      Vector4[] p_tangent )
	{
		// Only a count of exactly 4 selects the U4/V4 cell; every other count uses U2/V2.
		int l_restCounts = p_mahjongGrid.commandGetCountOfRestingTiles(p_tileIndex);
		
		float l_u = (l_restCounts == 4) ? U4 : U2;
		float l_v = (l_restCounts == 4) ? V4 : V2;
		
		p_diffuse[p_instanceIndex].Set(l_u,l_v);
		p_bump[p_instanceIndex].Set(l_u,l_v);
		// The post-increment changes only the local copy of the index parameter.
		p_tangent[p_instanceIndex++].Set( 1F, 0F, 0F, 0);
		
		p_diffuse[p_instanceIndex].Set(l_u + U_INC,l_v);
		p_bump[p_instanceIndex].Set(l_u + U_INC,l_v);
		p_tangent[p_instanceIndex++].Set( 1F, 0F, 0F, 0);
		
		p_diffuse[p_instanceIndex].Set(l_u, l_v + V_INC);
		p_bump[p_instanceIndex].Set(l_u, l_v + V_INC);
		p_tangent[p_instanceIndex++].Set( 1F, 0F, 0F, 0);
		
		p_diffuse[p_instanceIndex].Set(l_u + U_INC, l_v + V_INC);
		p_bump[p_instanceIndex].Set(l_u + U_INC, l_v + V_INC);
		p_tangent[p_instanceIndex++].Set( 1F, 0F, 0F, 0);
	}
	
	/// <summary>
	/// A no-op UV callback. It lets addInstanceWithoutUpdatingMesh place the quad without writing
	/// UVs.
	/// </summary>
	static void dummy (MahjongGrid p_mahjongGrid,
	                   int p_tileIndex,
	                   int p_instanceIndex,
	                   Vector2[] p_diffuse,
	                   Vector2[] p_bump,
	                   Vector4[] p_tangent)
	{
		
	}
	
	#endregion 
}
