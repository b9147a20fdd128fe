using UnityEngine;

/// <summary>
/// A pooled board mesh: a fixed number of instances of one small template mesh (a tile, a symbol
/// quad, a marker quad), with per-event On/Off delegates driven from the game clock.
/// </summary>
public class MahjongRenderingComponent
{
	// Delegate animating a board for an event
	public delegate void delegateOnEvent(float p_coef, Material p_material, MahjongRenderingComponent p_parentBoard, MahjongRenderingComponent p_currentBoard, MahjongRenderingComponent p_child, MahjongGrid p_mahjongGrid);

	// Delegate filling the UVs (and bump UVs, tangents) of one instance from its first vertex
	public delegate void delegateUpdateUVs(MahjongGrid p_mahjongGrid, int p_tileIndex, int p_firstVertex, Vector2[] p_diffuse, Vector2[] p_bump, Vector4[] p_tangents);

	// What updateMesh uploads to the mesh
	public enum UpdateMesh
	{
		FULL,
		VERTICIES,
		TRIANGLES
	}

	// Game seconds an advice is shown
	public const float ADVICE_DURATION = 3.0f;
	// Game seconds of an association fade-out
	public const float ASSOCIATION_DURATION = 1.0f;
	// Game seconds of an undo fade-in
	public const float UNDO_DURATION = 1.0f;
	// Game seconds the Off coefficient takes to fall from 1 to 0
	public const float OFF_DURATION = 1.0f;

	public GameObject gameObject;
	public Material material;
	public Vector3[] vertices;
	public Vector2[] diffuse;
	public Vector2[] bump;
	public Vector4[] tangents;

	public int tile1 = -1;
	public int tile2 = -1;
	public float timeOfCreation;
	public MahjongGrid.BoardEvent eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_UNUSED;

	public float userFloat1;
	public float userFloat2;
	public float userFloat3;
	public float userFloat4;
	public float userFloat5;
	public float userFloat6;

	// Board waiting (inactive) for its delegate to show it
	public bool isReadyToBeActivated;
	// The delegates hide the board themselves
	public bool isManageActiveToFalse;

	private MahjongRenderingComponent parent;
	private MahjongRenderingComponent child;

	private Mesh mesh;
	private Vector3[] normals;
	private Color32[] colors;
	private int[] triangles;

	// Template of one instance
	private Vector3[] templateVertices;
	private Vector3[] templateNormals;
	private Color32[] templateColors;
	private Vector2[] templateUVDiffuse;
	private Vector2[] templateUVNormal;
	private int[] templateTriangles;

	private int instanceCount;
	private int trianglesPerInstance;
	private int verticesPerInstance;
	private bool useBump;

	// On/Off delegates, in event order
	private delegateOnEvent[] delegatesOn = new delegateOnEvent[6];
	private delegateOnEvent[] delegatesOff = new delegateOnEvent[6];

	// Event no longer holds: the Off delegate runs from timeOfEnd
	private bool isEnding;
	private float timeOfEnd;

	public MahjongRenderingComponent(MahjongRenderingComponent p_parent, MahjongRenderingComponent p_child)
	{
		parent = p_parent;
		child = p_child;
	}

	// Create the object, its mesh and its arrays; every instance starts degenerated (not drawn)
	public void createGameObject(string p_name, Material p_material, GameObject p_parent, int p_instanceCount, int p_trianglesPerInstance, int p_verticesPerInstance, bool p_useBump,
		Vector3[] p_vertices, Vector3[] p_normals, Color32[] p_colors, Vector2[] p_uvDiffuse, Vector2[] p_uvSpecular, Vector2[] p_uvNormal, int[] p_triangles,
		delegateOnEvent p_adviceOn, delegateOnEvent p_adviceOff,
		delegateOnEvent p_associationOn, delegateOnEvent p_associationOff,
		delegateOnEvent p_unusedOn, delegateOnEvent p_unusedOff,
		delegateOnEvent p_partiallySelectedOn, delegateOnEvent p_partiallySelectedOff,
		delegateOnEvent p_undoOn, delegateOnEvent p_undoOff,
		delegateOnEvent p_comboOn, delegateOnEvent p_comboOff)
	{
		material = p_material;
		instanceCount = p_instanceCount;
		trianglesPerInstance = p_trianglesPerInstance;
		verticesPerInstance = p_verticesPerInstance;
		useBump = p_useBump;
		templateVertices = p_vertices;
		templateNormals = p_normals;
		templateColors = p_colors;
		// The mesh keeps no separate specular UV set: specular reads the diffuse UVs
		templateUVDiffuse = p_uvDiffuse;
		templateUVNormal = p_uvNormal;
		templateTriangles = p_triangles;

		delegatesOn[0] = p_adviceOn;
		delegatesOff[0] = p_adviceOff;
		delegatesOn[1] = p_associationOn;
		delegatesOff[1] = p_associationOff;
		delegatesOn[2] = p_unusedOn;
		delegatesOff[2] = p_unusedOff;
		delegatesOn[3] = p_partiallySelectedOn;
		delegatesOff[3] = p_partiallySelectedOff;
		delegatesOn[4] = p_undoOn;
		delegatesOff[4] = p_undoOff;
		delegatesOn[5] = p_comboOn;
		delegatesOff[5] = p_comboOff;

		int l_vertexCount = instanceCount * verticesPerInstance;
		vertices = new Vector3[l_vertexCount];
		normals = new Vector3[l_vertexCount];
		colors = new Color32[l_vertexCount];
		diffuse = new Vector2[l_vertexCount];
		if (useBump)
		{
			bump = new Vector2[l_vertexCount];
			tangents = new Vector4[l_vertexCount];
		}
		triangles = new int[instanceCount * trianglesPerInstance * 3];

		for (int l_i = 0; l_i < instanceCount; ++l_i)
		{
			int l_first = l_i * verticesPerInstance;
			for (int l_v = 0; l_v < verticesPerInstance; ++l_v)
			{
				vertices[l_first + l_v] = templateVertices[l_v];
				if (templateNormals != null)
					normals[l_first + l_v] = templateNormals[l_v];
				if (templateColors != null)
					colors[l_first + l_v] = templateColors[l_v];
				if (templateUVDiffuse != null)
					diffuse[l_first + l_v] = templateUVDiffuse[l_v];
				if (useBump && templateUVNormal != null)
					bump[l_first + l_v] = templateUVNormal[l_v];
			}
			degenerateInstanceWithoutUpdatingMesh(l_i);
		}

		mesh = new Mesh();
		gameObject = new GameObject(p_name, new System.Type[2] { typeof(MeshRenderer), typeof(MeshFilter) });
		gameObject.transform.parent = p_parent.transform;
		gameObject.layer = p_parent.layer;
		gameObject.GetComponent<MeshFilter>().mesh = mesh;
		gameObject.GetComponent<Renderer>().material = material;

		updateMesh(UpdateMesh.FULL);
	}

	// Clean start for a pooled board: no tiles, no event, nothing drawn
	public void resetState()
	{
		tile1 = -1;
		tile2 = -1;
		timeOfCreation = 0;
		eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_UNUSED;
		userFloat1 = 0;
		userFloat2 = 0;
		userFloat3 = 0;
		userFloat4 = 0;
		userFloat5 = 0;
		userFloat6 = 0;
		isReadyToBeActivated = false;
		isManageActiveToFalse = false;
		isEnding = false;
		timeOfEnd = 0;
		for (int l_i = 0; l_i < instanceCount; ++l_i)
			degenerateInstanceWithoutUpdatingMesh(l_i);
	}

	// Advance the board's event by the boards' clock and run its On or Off delegate
	public void updateCurrentState(MahjongGrid p_mahjongGrid)
	{
		// Free board: nothing to do
		if (!gameObject.activeSelf && !isReadyToBeActivated)
			return;

		float l_now = MahjongManager.Instance.AnimationTime;
		delegateOnEvent l_on = delegatesOn[(int)eventConcerned];
		delegateOnEvent l_off = delegatesOff[(int)eventConcerned];

		if (!isEnding)
		{
			float l_coef = l_now - timeOfCreation;
			bool l_holds = true;
			switch (eventConcerned)
			{
				case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE:
					// A tile taken ends the advice at once: Off at 0 gives back the tile left
					if (p_mahjongGrid.isTileAssociated(tile1) || p_mahjongGrid.isTileAssociated(tile2))
					{
						if (l_off != null)
							l_off(0, material, parent, this, child, p_mahjongGrid);
						hide();
						return;
					}
					l_holds = l_coef < ADVICE_DURATION
						&& ((p_mahjongGrid.resultLastAdviceTile1 == tile1 && p_mahjongGrid.resultLastAdviceTile2 == tile2)
						 || (p_mahjongGrid.resultLastAdviceTile1 == tile2 && p_mahjongGrid.resultLastAdviceTile2 == tile1));
					break;
				case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION:
					l_holds = p_mahjongGrid.isTileAssociated(tile1);
					// Faded out: the tiles stay removed from the parent board
					if (l_holds && l_coef >= ASSOCIATION_DURATION)
					{
						hide();
						return;
					}
					break;
				case MahjongGrid.BoardEvent.BOARD_EVENT_NEW_PARTIALLY_SELECTED:
					l_holds = p_mahjongGrid.getSelectedTile() == tile1;
					break;
				case MahjongGrid.BoardEvent.BOARD_EVENT_UNDO:
					// Faded in: Off at 1 gives the tiles back to the parent board
					if (l_coef >= UNDO_DURATION)
					{
						if (l_off != null)
							l_off(1, material, parent, this, child, p_mahjongGrid);
						hide();
						return;
					}
					break;
				case MahjongGrid.BoardEvent.BOARD_EVENT_COMBO:
					l_holds = p_mahjongGrid.isTileInComboList(tile1);
					break;
			}

			if (l_holds)
			{
				if (l_on != null)
					l_on(l_coef, material, parent, this, child, p_mahjongGrid);
				return;
			}
			isEnding = true;
			timeOfEnd = l_now;
		}

		// Event over: Off coefficient falls from 1 to 0, then the board hides
		float l_offCoef = Mathf.Max(0, 1 - (l_now - timeOfEnd) / OFF_DURATION);
		if (l_off != null)
			l_off(l_offCoef, material, parent, this, child, p_mahjongGrid);
		if (l_offCoef <= 0)
			hide();
	}

	// Hide the board so its pool can use it again (unless its delegates do it)
	private void hide()
	{
		if (isManageActiveToFalse)
			return;
		isReadyToBeActivated = false;
		gameObject.SetActive(false);
	}

	// Upload the arrays to the mesh
	public void updateMesh(UpdateMesh p_what)
	{
		if (p_what == UpdateMesh.FULL)
		{
			mesh.vertices = vertices;
			mesh.normals = normals;
			mesh.colors32 = colors;
			mesh.uv = diffuse;
			if (useBump)
			{
				mesh.uv2 = bump;
				mesh.tangents = tangents;
			}
			mesh.triangles = triangles;
		}
		else if (p_what == UpdateMesh.VERTICIES)
			mesh.vertices = vertices;
		else
			mesh.triangles = triangles;
	}

	// Place the template at a position as instance p_instanceIndex, showing tile p_tileIndex
	public void addInstanceWithoutUpdatingMesh(MahjongGrid p_mahjongGrid, int p_tileIndex, int p_instanceIndex, Vector3 p_position, delegateUpdateUVs p_updateUVs)
	{
		int l_first = p_instanceIndex * verticesPerInstance;
		for (int l_v = 0; l_v < verticesPerInstance; ++l_v)
		{
			vertices[l_first + l_v] = templateVertices[l_v] + p_position;
			if (templateNormals != null)
				normals[l_first + l_v] = templateNormals[l_v];
			if (templateColors != null)
				colors[l_first + l_v] = templateColors[l_v];
		}
		if (p_updateUVs != null)
			p_updateUVs(p_mahjongGrid, p_tileIndex, l_first, diffuse, bump, tangents);
		restoreInstanceWithoutUpdatingMesh(p_instanceIndex);
	}

	// Collapse every triangle of an instance onto its first vertex so it draws nothing
	public void degenerateInstanceWithoutUpdatingMesh(int p_instanceIndex)
	{
		int l_first = p_instanceIndex * trianglesPerInstance * 3;
		int l_vertex = p_instanceIndex * verticesPerInstance;
		for (int l_i = 0; l_i < trianglesPerInstance * 3; ++l_i)
			triangles[l_first + l_i] = l_vertex;
	}

	// Give an instance back its triangles
	public void restoreInstanceWithoutUpdatingMesh(int p_instanceIndex)
	{
		int l_first = p_instanceIndex * trianglesPerInstance * 3;
		int l_vertex = p_instanceIndex * verticesPerInstance;
		for (int l_i = 0; l_i < trianglesPerInstance * 3; ++l_i)
			triangles[l_first + l_i] = templateTriangles[l_i] + l_vertex;
	}

	// Colour every vertex of an instance (mesh not updated)
	public void UpdateInstanceColor(int p_instanceIndex, Color32 p_color)
	{
		int l_first = p_instanceIndex * verticesPerInstance;
		for (int l_v = 0; l_v < verticesPerInstance; ++l_v)
			colors[l_first + l_v] = p_color;
	}

	// Move an instance to a position (mesh not updated)
	public void UpdateInstancePosition(int p_instanceIndex, Vector3 p_position)
	{
		int l_first = p_instanceIndex * verticesPerInstance;
		for (int l_v = 0; l_v < verticesPerInstance; ++l_v)
			vertices[l_first + l_v] = templateVertices[l_v] + p_position;
	}

	// Destroy the object and its mesh
	public void freeMemory()
	{
		if (gameObject != null)
			Object.Destroy(gameObject);
		if (mesh != null)
			Object.Destroy(mesh);
		gameObject = null;
		mesh = null;
		material = null;
		vertices = null;
		normals = null;
		colors = null;
		diffuse = null;
		bump = null;
		tangents = null;
		triangles = null;
	}
}
