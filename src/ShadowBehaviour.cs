/*
 * Builds one mesh of up to 200 textured shadow quads around tiles, from each tile's shadow bit
 * masks, and rebuilds it on each compute-shadows message. Initialization creates the arrays, mesh,
 * material and child GameObject once; theme messages assign the tile atlas, and destroy messages
 * release the Unity objects. When the grid becomes ready to play, alpha drops to 0. Update then
 * waits one second and fades it in along a quarter sine over the next second.
 */
using UnityEngine;

public class ShadowBehaviour : MonoBehaviour, IRendering, IMessageObserver 
{
	Shader		shaderShadows = null;
	
	Vector3[]		arrayVerticesShadowsStatic = null;
	Vector3[]		arrayNormalsShadowsStatic = null;
	Vector2[]		arrayUVDiffuseShadowsStatic = null;
	int[]			arrayTrianglesShadowsStatic = null;
	
	/// <summary>
	/// The mesh, material and GameObject are created in OnInitializeObjects and released in
	/// OnDestroyObjects.
	/// </summary>
	Mesh			meshShadowsStatic = null;
	Material		materialShadowsStatic = null;
	GameObject		gameObjectShadowsStatic = null;
	
	bool			isInitialized = false;
	
	/// <summary>
	/// Time driving the fade-in. A negative value delays the fade, and at 1 alpha stays at full.
	/// </summary>
	float			elapsedTimeSinceShowShadows = 0;
	
	/// <summary>
	/// Corner tables indexed by a 4-bit shadow value. Entry 0 is never read, because a zero value
	/// draws no quad.
	/// </summary>
	public readonly float[] UV_SHADOWS_U = new float[8] {0f, 0f, 0f, 0.06640625f, 0.06640625f, 0.1328125f, 0.19921875f, 0.1328125f};
	public readonly float[] UV_SHADOWS_V = new float[8] {0f, 0f, 0.06640625f, 0.06640625f, 0f, 0f, 0f, 0.06640625f};

	private const float UV_INC_WITH_TEXTURE_INNER_SPACE = 0.06640625f;
	/// <summary>
	/// Side length in UV space of one shadow cell, added to the corner from the tables.
	/// </summary>
	private const float UV_WIDTH = 0.0625f;

	/// <summary>
	/// 200 quads give 800 vertices and 1200 triangle indices.
	/// </summary>
	private readonly int MAX_SHADOW_QUADS = 200;
	
	public ShadowBehaviour()
	{
		
	}
	
	// Use this for initialization
	void Awake () 
	{
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageUpdateObjectsUsingTheme));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageInitializeGameComponents));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageDestroyGameObjects));
		MessageDispatcher.Instance.attachObserver(this,typeof(MessageComputeNewGameShadows));
		MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGridReadyToBePlayed));
	}
	
	
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		float l_cf = 1;
		// Once the timer reaches 1 this block is skipped and alpha stays at 1.
		if( elapsedTimeSinceShowShadows < 1.0f) 
		{
			elapsedTimeSinceShowShadows += Time.deltaTime;
			if( elapsedTimeSinceShowShadows >= 1.0f) 
			{
				elapsedTimeSinceShowShadows = 1.0f;
			}
			
			if( elapsedTimeSinceShowShadows < 0 )
			{
				l_cf = 0;
			}
			else
			{
				// For example, starting from -1, after 1.5 s the timer is 0.5 and alpha is
				// sin(pi/4), about 0.71.
				l_cf = Mathf.Sin(Mathf.PI * 0.5f * elapsedTimeSinceShowShadows);
			}
		}

		// The material is null before initialization and after destruction.
		if(materialShadowsStatic != null)
			materialShadowsStatic.SetColor("_Color",new Color(1,1,1,l_cf));
	}

	#region Messages
	
	// messages
	void IMessageObserver.OnMessage(IMessage p_msg)
	{
		System.Type l_type = p_msg.GetType();
		if( l_type == typeof(MessageComputeNewGameShadows) ) 
		{
			UpdateShadows();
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
		else if(l_type == typeof(MessageMahjongGridReadyToBePlayed))
		{		
			// Starting at -1 holds alpha at 0 for one second before the sine fade starts.
			elapsedTimeSinceShowShadows = -1.0f;
			if(materialShadowsStatic != null)
				materialShadowsStatic.SetColor("_Color",new Color(1,1,1,0));
		}
	}
	
	#endregion
	
	// initialize
	public void OnInitializeObjects()
	{
		
		// Resources are created only on the first initialization; later calls only reapply the
		// theme.
		if( !isInitialized ) 
		{
			// Shader
			shaderShadows = Shader.Find("Transparent/VertexLit");
			
			// Vertices
			arrayVerticesShadowsStatic = new Vector3[MAX_SHADOW_QUADS * 4];
			arrayNormalsShadowsStatic = new Vector3[MAX_SHADOW_QUADS * 4];
			arrayUVDiffuseShadowsStatic = new Vector2[MAX_SHADOW_QUADS * 4];
			arrayTrianglesShadowsStatic = new int[MAX_SHADOW_QUADS * 6];
			
			// normals always shared
			for(int l_i = 0;l_i < MAX_SHADOW_QUADS * 4; ++l_i) 
			{
				// Every normal faces -Z and never changes, so normals are set only once here.
				arrayNormalsShadowsStatic[l_i].Set(0, 0, -1);
			}
			
			// mesh
			meshShadowsStatic = new Mesh();
			
			// Material
			materialShadowsStatic = new Material(shaderShadows);
			materialShadowsStatic.SetColor("_Color",Color.white);
			// Queue 3012 draws the shadows before the rest-count quads at 3028.
			materialShadowsStatic.renderQueue = 3012;
			
			// GameObject
			gameObjectShadowsStatic = new GameObject("Static shadows",
			                                         new System.Type[2] { 
				typeof(MeshRenderer), 
				typeof(MeshFilter) });
			// Parenting to this object puts the shadows in its transform space, and the layer copy
			// puts them in the same camera culling layer.
			gameObjectShadowsStatic.transform.parent = transform;
			gameObjectShadowsStatic.transform.Translate(0,0,0);
			gameObjectShadowsStatic.GetComponent<MeshFilter>().mesh = meshShadowsStatic;
			gameObjectShadowsStatic.GetComponent<Renderer>().material = materialShadowsStatic;
			gameObjectShadowsStatic.layer = gameObject.layer;
		}
		
		// The theme is reapplied on every initialization.
		OnAssignThemeToObjects();
		isInitialized = true;
	}
	
	// initialize
	public void OnAssignThemeToObjects()
	{
		// destroyed shadows get the theme when they are built again
		if( materialShadowsStatic == null ) 
		{
			return;
		}
		// texture
		Texture textureAtlas = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
		materialShadowsStatic.SetTexture("_MainTex",textureAtlas);
	}
	
	// update 
	public void UpdateShadows()
	{
		// Requires OnInitializeObjects to have run, since the arrays and mesh are filled in place.
		MahjongManager l_mahjongManager = MahjongManager.Instance;
		MahjongGrid l_mahjongGrid = l_mahjongManager.mahjongGrid;
		
		float l_xInc = MahjongManager.Instance.l_xInc;
		float l_yInc = MahjongManager.Instance.l_yInc;
		float l_zInc = MahjongManager.Instance.l_zInc;
		// The shadow origin is offset from the tile origin by -2, +2, -0.7, and each tile position
		// below adds a further -1 in x and +1 in y.
		float l_xStart = MahjongManager.Instance.l_xStart - (2.0f);
		float l_yStart = MahjongManager.Instance.l_yStart + (2.0f);
		float l_zStart = MahjongManager.Instance.l_zStart + (-0.7f);
		
		int l_numInstanceIndex = 0;
		// Stops adding tiles once the vertex budget has no room for a tile's four quads (16 vertices).
		for(int l_i = 0,l_num = l_mahjongGrid.getCountOfTiles(),l_end = MAX_SHADOW_QUADS * 4; l_i < l_num && l_numInstanceIndex + 16 <= l_end; ++l_i) 
		{
			// Four 4-bit fields: bits 12-15 left, 8-11 right, 4-7 down, 0-3 up. For example,
			// 0x1203 gives left 1, right 2, down 0 and up 3, so three quads are drawn.
			int l_shadowMasks = l_mahjongGrid.getShadowMasks(l_i);
			// has shadows
			if( l_shadowMasks != 0 ) 
			{
				// manage shadows
				// Left
				int l_leftShadowBits = (l_shadowMasks & 0xF000) >> 12;
				
				// Right
				int l_rightShadowBits = (l_shadowMasks & 0xF00) >> 8;
				
				// Down
				int l_downShadowBits = (l_shadowMasks & 0xF0) >> 4;
				
				// Up
				int l_upShadowBits = (l_shadowMasks & 0xF) >> 0;
				
				// tile position
				float l_x = l_xStart + l_xInc * l_mahjongGrid.getXOfTileAt(l_i) - 1.0f;
				float l_y = l_yStart + l_yInc * l_mahjongGrid.getYOfTileAt(l_i) + 1.0f;
				float l_z = l_zStart + l_zInc * l_mahjongGrid.getZOfTileAt(l_i);
				
				float l_hu = UV_WIDTH;
				
				// Each side adds one tile-sized quad of four vertices. The quad's v coordinate
				// runs opposite to its y, so the top vertices get v and the bottom ones get v +
				// UV_WIDTH.
				if( l_leftShadowBits > 0 ) 
				{
					float l_u = UV_SHADOWS_U[l_leftShadowBits];
					float l_v = UV_SHADOWS_V[l_leftShadowBits]; 
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u,l_v + l_hu);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x - l_xInc,l_y,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu,l_v + l_hu); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x,l_y,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u, l_v);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x - l_xInc, l_y + l_yInc, l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu, l_v); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x, l_y + l_yInc, l_z);
				}
				
				// The right quad spans from l_x to l_x + l_xInc, at the same height as the left
				// one.
				if( l_rightShadowBits > 0 ) 
				{
					float l_u = UV_SHADOWS_U[l_rightShadowBits];
					float l_v = UV_SHADOWS_V[l_rightShadowBits]; 
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u,l_v + l_hu);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x,l_y,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu,l_v + l_hu); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x + l_xInc,l_y,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u, l_v);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x, l_y + l_yInc, l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu, l_v); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x + l_xInc, l_y + l_yInc, l_z);
				}

				// The down quad sits one increment lower than the left quad.
				if( l_downShadowBits > 0 ) 
				{
					float l_u = UV_SHADOWS_U[l_downShadowBits];
					float l_v = UV_SHADOWS_V[l_downShadowBits]; 
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u,l_v + l_hu);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x - l_xInc,l_y - l_yInc,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu,l_v + l_hu); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x,l_y - l_yInc,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u, l_v);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x - l_xInc, l_y, l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu, l_v); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x, l_y, l_z);
				}
				
				// The up quad sits one increment lower and to the right of l_x, with the same
				// vertex order.
				if( l_upShadowBits > 0 ) 
				{
					float l_u = UV_SHADOWS_U[l_upShadowBits];
					float l_v = UV_SHADOWS_V[l_upShadowBits]; 
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u,l_v + l_hu);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x,l_y - l_yInc,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu,l_v + l_hu); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x + l_xInc,l_y - l_yInc,l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u, l_v);
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x, l_y, l_z);
					
					arrayUVDiffuseShadowsStatic[l_numInstanceIndex].Set(l_u + l_hu, l_v); 
					arrayVerticesShadowsStatic[l_numInstanceIndex++].Set(l_x + l_xInc, l_y, l_z);
				}
			}
		}
		
		
		// compute triangles for each quad
		int l_numQuads = l_numInstanceIndex / 4;
		// anydegenerated triangle
		int l_degeneratedInstance = l_numInstanceIndex - 1 + 3;
		for(int l_i = 0;l_i < MAX_SHADOW_QUADS; ++l_i) 
		{
			int l_j = l_i * 6;
			
			if( l_i < l_numQuads ) 
			{
				int l_index = l_i * 4;
				// The two triangles 0-1-2 and 2-1-3 cover the quad in the vertex order used above.
				arrayTrianglesShadowsStatic[l_j + 0] = l_index + 0; 
				arrayTrianglesShadowsStatic[l_j + 1] = l_index + 1; 
				arrayTrianglesShadowsStatic[l_j + 2] = l_index + 2;
				
				arrayTrianglesShadowsStatic[l_j + 3] = l_index + 2;
				arrayTrianglesShadowsStatic[l_j + 4] = l_index + 1; 
				arrayTrianglesShadowsStatic[l_j + 5] = l_index + 3;  
				
			}
			else 
			{
				arrayTrianglesShadowsStatic[l_j + 0] = l_degeneratedInstance; 
				arrayTrianglesShadowsStatic[l_j + 1] = l_degeneratedInstance; 
				arrayTrianglesShadowsStatic[l_j + 2] = l_degeneratedInstance;
				
				arrayTrianglesShadowsStatic[l_j + 3] = l_degeneratedInstance;
				arrayTrianglesShadowsStatic[l_j + 4] = l_degeneratedInstance; 
				arrayTrianglesShadowsStatic[l_j + 5] = l_degeneratedInstance;  
			}
		}
		
		// update vertices
		meshShadowsStatic.Clear();
		// The whole fixed-size arrays are assigned each time. Clear comes first so the old
		// triangles are not checked against the new vertex data.
		meshShadowsStatic.vertices = arrayVerticesShadowsStatic;
		//Set UV inside
		meshShadowsStatic.uv = arrayUVDiffuseShadowsStatic;
		meshShadowsStatic.normals = arrayNormalsShadowsStatic;
		//Set triangle inside
		meshShadowsStatic.triangles = arrayTrianglesShadowsStatic;
	}
	
	// destroy
	public void OnDestroyObjects()
	{
		// Only initialized resources are destroyed. The material reference is then nulled so that
		// Update, the ready message and theme changes skip it.
		if( isInitialized ) 
		{
			Destroy(gameObjectShadowsStatic);
			Destroy(meshShadowsStatic);
			Destroy(materialShadowsStatic);
			// the next initialization builds them again
			materialShadowsStatic = null;
			isInitialized = false;
		}
	}
}
