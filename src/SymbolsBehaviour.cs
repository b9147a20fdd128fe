/*
 * Draws the tile symbols of a mahjong board as quads and animates them when tiles are matched,
 * hinted, undone or collected into combos. One static board holds a quad slot for every tile and
 * shows the symbols at rest. Ten dynamic boards of two quads and ten combo boards of one quad show
 * moving copies. When a pair gets an event, its quads in the static mesh are collapsed to
 * degenerate triangles and drawn on a free dynamic board instead; the static callbacks put them
 * back once the fade or lift ends. Everything is driven by dispatcher messages, with
 * OnInitializeObjects required before any event and Update advancing the animations each frame.
 */
using UnityEngine;
using System;

public class SymbolsBehaviour : MonoBehaviour, IRendering, IMessageObserver
{
  /// <summary>
  /// Only used in OnMahjongComboEvent, to convert a candidate combo position to screen space and
  /// pull it left until it fits.
  /// </summary>
  public Camera boardCamera;

	/**
	 * The model of the static grid of MahjongTiles, including the tiles hidden behind the ones that are on top.
	 */
	private MahjongRenderingComponent staticBoard;
  
  /**
   * An array containing two dynamic models of GridRenderers that are used for matching tiles.
   * <p> When a square tile in the mesh, and not in the background, is matched with another free square tile, the two squares
   * will be put on these two dynamic models, and the static mesh will have these tiles degenerated into triangles so that there isn't a duplicate
   * of the tile graphics.
   * <p> The dynamic meshes are alternatively taken from when tiles are found.
   */
  private MahjongRenderingComponent[] dynamicBoards;
  
  /**
   * An array containing two dynamic models of GridRenderers that are used for symbol combos.
   * <p> When a square tile in the mesh, and not in the background, is matched with another free square tile, the two squares
   * will be put on these two dynamic models, and the static mesh will have these tiles degenerated into triangles so that there isn't a duplicate
   * of the tile graphics.
   * <p> When a tile of symbol is found, its position on the screen is extracted, and the tile is inserted on the dynamic models of GridRenderer of the same kind
   * that were already inserted on these positions.
   * <p> Since a combo is a symbol that is moving up, the model is displaced from one frame to the next until it gets to the final location for the combo.
   * <p> The dynamic meshes are alternatively taken from when tiles are found.
   */
  private MahjongRenderingComponent[] dynamicBoardsCombos;
  
  /**
   * Boolean value determining wether or not the data for the static and dynamic meshes has been initialized.
   * <p> If the objects have been instantiated before, then the data must be updated only, instead of being also instantiated.
   */
  private bool isInitialized = false;
  
  /// <summary>
  /// Duration, in seconds, of a combo board's slide to its target height; it is compared against
  /// accumulated Time.deltaTime in delegateComboOnUpdate.
  /// </summary>
  private static float TIME_FOR_COMBO_TRANSITION = .3f;
  
  /// <summary>
  /// Template for a single quad (four vertices, normals, colours and two triangles), filled by
  /// FillStaticArrays and handed to every board's createGameObject, so it must be filled before any
  /// board is created.
  /// </summary>
  private Vector3[] arrayVerticesSymbolsStatic = new Vector3[4];
  private Vector3[] arrayNormalsSymbolsStatic = new Vector3[4];
  private Color32[] arrayColorsSymbolsStatic = new Color32[4];
  private int[] arrayTrianglesSymbolsStatic = new int[6];
	
	// ================================================================================================================
	// IRENDERING INTERFACE ON START UP / ON SHUT DWON --------------------------------------------
	// ================================================================================================================
  private void Awake()
  {
    // Every subscribed message type is delivered to OnMessage, which dispatches on the exact
    // runtime type.
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageUpdateObjectsUsingTheme));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageInitializeGameComponents));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageDestroyGameObjects));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewAssociation));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongEventNewUndo));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageShowSpecifiedGameAdvice));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongUpdateTilesUV));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameTilesInsertedIntoComboList));
    MessageDispatcher.Instance.attachObserver(this, typeof(MessageMahjongGameIsBeingShuffled));
  }
	
  // Use this for initialization
  private void Start ()
  {
  }
  
  // Update is called once per frame
  private void Update ()
  {
		// Have the dynamic meshes flip back to transparent if their delay expired.
	  if(dynamicBoards != null)
	  {
    	// Runs only after OnInitializeObjects has created the boards; before that, and after
    	// OnDestroyObjects, dynamicBoards is null and nothing is animated.
    	MahjongManager l_mahjongManager = MahjongManager.Instance;
	    
		  // Each active board advances its own timed state and fires the callbacks it was created
		  // with, for example the advice, association or undo delegates, against the current grid.
		  for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
		  {
		    if(dynamicBoards[l_dynamicBoardIndex].gameObject.activeSelf)
		    {
		      dynamicBoards[l_dynamicBoardIndex].updateCurrentState (l_mahjongManager.mahjongGrid);
		    }
		  }
		  
		  // Combos: Alignment
		  for(int iteration=0; iteration<9; ++iteration)
		  {
		    // Set when a swap happens so that one more pass is made; a pass with no swap means the
		    // combo array is already compacted.
		    bool didMoveTilesSoForLastIterationCycleToRunAgain = false;
		    
  		  // Bubbles active combo boards toward index 0 past inactive ones, so visible combos stay
  		  // packed in the lowest slots. Nine passes are enough to move a board from slot 9 down to
  		  // slot 0.
  		  for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<9; ++l_dynamicBoardIndex)
  		  {
  		    bool isCurrentDynamicComboOn = dynamicBoardsCombos[l_dynamicBoardIndex].gameObject.activeSelf;
  		    bool isSuccessorDynamicComboOn = dynamicBoardsCombos[l_dynamicBoardIndex+1].gameObject.activeSelf;
  		    // A gap exists when a slot is hidden and the next one is shown; the shown board moves
  		    // down one slot.
  		    if(!isCurrentDynamicComboOn && isSuccessorDynamicComboOn)
  		    {
  		      MahjongRenderingComponent temp = dynamicBoardsCombos[l_dynamicBoardIndex];
  		      dynamicBoardsCombos[l_dynamicBoardIndex] = dynamicBoardsCombos[l_dynamicBoardIndex+1];
  		      dynamicBoardsCombos[l_dynamicBoardIndex+1] = temp;
  		      // Slots are spaced 2*l_yInc apart in OnMahjongComboEvent, so moving down one index
  		      // lowers the goal height by that amount. Resetting the elapsed time to 0 restarts
  		      // the eased slide toward the new goal. For example, a board in slot 3 whose slot 2
  		      // frees up gets a goal 2*l_yInc lower and slides there over
  		      // TIME_FOR_COMBO_TRANSITION seconds.
  		      dynamicBoardsCombos[l_dynamicBoardIndex].userFloat4 -= 2.0f*MahjongManager.Instance.l_yInc;
          	  dynamicBoardsCombos[l_dynamicBoardIndex].userFloat6 = 0;
    		      didMoveTilesSoForLastIterationCycleToRunAgain = true;
  		    }
  		  }
  		  
  		  // No swap in this pass, so further passes would change nothing.
  		  if(!didMoveTilesSoForLastIterationCycleToRunAgain)
          {
            break;
          }
		    }

		  // The combo boards are updated after compaction, so the slide they run this frame
		  // already aims at the corrected goal.
		  for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
		  {
		    if(dynamicBoardsCombos[l_dynamicBoardIndex].gameObject.activeSelf)
		    {
		      dynamicBoardsCombos[l_dynamicBoardIndex].updateCurrentState (l_mahjongManager.mahjongGrid);
		    }
		  }
  	  // -------
	  }
  }
  
  /// <summary>
  /// Routes each subscribed message to its handler by exact type, so subclasses of these messages
  /// are not matched. The pair-carrying messages pass their two tile indices on, with flags that
  /// tell OnMahjongEvent which event it is.
  /// </summary>
  void IMessageObserver.OnMessage(IMessage p_msg)
  {
    // The comparisons use the exact runtime type.
    System.Type type = p_msg.GetType();
    if(type == typeof(MessageMahjongEventNewAssociation))
    {
      MessageMahjongEventNewAssociation msg = p_msg as MessageMahjongEventNewAssociation;
      // The three flags are association, advice and undo, in that order; exactly one is true for
      // each message.
      OnMahjongEvent(true, false, false, msg.tile1, msg.tile2);
      return ;
    }
    else if(type == typeof(MessageMahjongEventNewUndo))
    {
      MessageMahjongEventNewUndo msg = p_msg as MessageMahjongEventNewUndo;
      OnMahjongEvent(false, false, true, msg.tile1, msg.tile2);
      return ;
    }
    else if(type == typeof(MessageShowSpecifiedGameAdvice))
    {
      MessageShowSpecifiedGameAdvice msg = p_msg as MessageShowSpecifiedGameAdvice;
      OnMahjongEvent(false, true, false, msg.tile1, msg.tile2);
      return ;
    }
    else if(type == typeof(MessageMahjongGameTilesInsertedIntoComboList))
    {
      MessageMahjongGameTilesInsertedIntoComboList msg = p_msg as MessageMahjongGameTilesInsertedIntoComboList;
      // Combo events use their own board pool and only the first tile gets a quad.
      OnMahjongComboEvent(msg.tile1, msg.tile2);
      return ;
    }
    else if(type == typeof(MessageInitializeGameComponents))
    {
      // Builds the boards the first time and afterwards only resets them and refills the static
      // mesh.
      OnInitializeObjects();
      return ;
    }
    else if(type == typeof(MessageUpdateObjectsUsingTheme))
    {
      OnAssignThemeToObjects();
      return ;
    }
    else if(type == typeof(MessageDestroyGameObjects))
    {
      OnDestroyObjects();
      return ;
    }
    else if(type == typeof(MessageMahjongUpdateTilesUV))
    {
      // Rebuilds the static mesh so each tile's UV region is computed again.
      OnUpdateUVs();
    }
    else if(type == typeof(MessageMahjongGameIsBeingShuffled))
  	{
  	  // A shuffle hides every combo board at once, and the next Update compaction then finds no
  	  // active combo to move.
  	  for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
  	  {
  	    dynamicBoardsCombos[l_dynamicBoardIndex].gameObject.SetActive(false);
  	  }
  	}
  }
  
  /// <summary>
  /// On the first call, or the first after OnDestroyObjects, creates the static board and the
  /// twenty dynamic boards with their materials and callbacks. Otherwise it hides every dynamic and
  /// combo board. In both cases it then applies the theme textures, refills the static board from
  /// the grid and pushes the full static mesh, so the board reflects the grid as it stands.
  /// </summary>
  public void OnInitializeObjects()
  {
    MahjongManager l_mahjongManager = MahjongManager.Instance;
    MahjongGrid l_mahjongGrid = l_mahjongManager.mahjongGrid;
    
    // The first call (and the first after OnDestroyObjects) builds the boards. Later calls only hide
    // every dynamic and combo board before the static mesh is refilled.
    if(!isInitialized)
    {
      // Parent Stuff
      staticBoard = new MahjongRenderingComponent(null, null);
      
      // Dynamic --
      dynamicBoards = new MahjongRenderingComponent[10];
      // The dynamic boards take the static board as their parent; that parent is what their
      // callbacks receive as p_parentBoard when they restore quads.
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        dynamicBoards[l_dynamicBoardIndex] = new MahjongRenderingComponent(staticBoard, null);
      }
      
      // Combo --
      dynamicBoardsCombos = new MahjongRenderingComponent[10];
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        dynamicBoardsCombos[l_dynamicBoardIndex] = new MahjongRenderingComponent(staticBoard, null);
      }
      // --
	    
      /* ---- INIT MESH DATA ---- */
      FillStaticArrays();
      
      /* ---- INIT SYMBOLS ---- */
      Material l_mat = new Material(Shader.Find("Transparent/Bumped Diffuse"));
      l_mat.SetColor("_Color", Color.white);
      // 3010 puts the static symbols in the transparent range after the default transparent queue
      // (3000). The dynamic boards use 3020, so moving copies draw over the static symbols.
      l_mat.renderQueue = 3010;
      
      // Sized for MahjongGrid.MAX_TILES quads so every possible tile index has a fixed slot.
      // FillStaticBoardInstances relies on this by using the tile index as the instance index.
      staticBoard.createGameObject("static symbols that don't fade",
                                   l_mat,
                                   gameObject,
                                   MahjongGrid.MAX_TILES,
                                   2,
                                   4,
                                   true,
                                   arrayVerticesSymbolsStatic,
                                   arrayNormalsSymbolsStatic,
                                   arrayColorsSymbolsStatic,
                                   null,
                                   null,
                                   null,
                                   arrayTrianglesSymbolsStatic,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null,
                                   null);
                             
      // Init dynamic --
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        // Each dynamic board gets its own material because the callbacks change its colour and
        // alpha independently of the other boards.
        Material l_matInitDynamic = new Material(l_mat.shader);
        l_matInitDynamic.SetColor("_Color", Color.white);
        l_matInitDynamic.renderQueue = 3020;
        
        // Capacity of two quads holds both tiles of one pair. The callbacks given here drive
        // advice lift, association fade and undo fade, chosen by the board's eventConcerned.
        dynamicBoards[l_dynamicBoardIndex].createGameObject("dynamic symbols that fade", 
                                                            l_matInitDynamic, 
                                                            gameObject, 
                                                            2, 
                                                            2,
                                                            4,
                                                            true,
                                                            arrayVerticesSymbolsStatic,
                                                            arrayNormalsSymbolsStatic,
                                                            arrayColorsSymbolsStatic,
                                                            null,
                                                            null,
                                                            null,
                                                            arrayTrianglesSymbolsStatic,
                                                            delegateAdviceOnUpdate,
                                                            delegateAdviceOffUpdate,
                                                            delegateAssociatedOnUpdate,
                                                            delegateAssociatedOffUpdate,
                                                            null,
                                                            null,
                                                            null,
                                                            null,
                                                            delegateUndoOnUpdate,
                                                            delegateUndoOffUpdate,
                                                            null,
                                                            null);
        // set initially to false/invisible.
        dynamicBoards[l_dynamicBoardIndex].gameObject.SetActive(false);
      }
      
      // Init dynamic combo --
      Shader l_comboMat = Shader.Find("Mahjong-Tiles-Combo");
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        Material l_matInitDynamicCombo = new Material(l_comboMat);
        l_matInitDynamicCombo.SetColor("_Color", Color.white);
        l_matInitDynamicCombo.renderQueue = 3020;
        // Capacity of one quad: a combo shows only the first tile of the pair. Only the combo
        // callbacks are supplied, and they fade the alpha and slide the quad.
        dynamicBoardsCombos[l_dynamicBoardIndex].createGameObject("dynamic symbols combo", 
                                                                  l_matInitDynamicCombo, 
                                                                  gameObject, 
                                                                  1,
                                                                  2,
                                                                  4,
                                                                  true,
                                                                  arrayVerticesSymbolsStatic,
                                                                  arrayNormalsSymbolsStatic,
                                                                  arrayColorsSymbolsStatic,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  arrayTrianglesSymbolsStatic,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  null,
                                                                  delegateComboOnUpdate,
                                                                  delegateComboOffUpdate);
        // set initially to false/invisible.
        dynamicBoardsCombos[l_dynamicBoardIndex].gameObject.SetActive(false);
      }
      
      // Set only after every board exists, so a later call takes the reset branch instead of
      // creating boards again.
      isInitialized = true;
    }
    else
    {
      // make symbols invisible.
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        // Hiding every board drops any animation in progress. The static mesh is refilled just
        // after, so tiles that were collapsed for those animations reappear if the grid still has
        // them unassociated.
        dynamicBoards[l_dynamicBoardIndex].gameObject.SetActive(false);
        dynamicBoardsCombos[l_dynamicBoardIndex].gameObject.SetActive(false);
      }
    }
    
    // Runs on every initialization, so boards created just above get their textures at once.
    OnAssignThemeToObjects();
    
    // Instances are written first and the mesh is pushed once afterwards with FULL, instead of
    // once per tile.
    FillStaticBoardInstances(l_mahjongGrid);
    
    staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
  }
  
  /// <summary>
  /// Sets the current theme's diffuse and bump textures on the static board and on all twenty
  /// dynamic materials. A theme change made while the boards are destroyed takes effect at the next
  /// OnInitializeObjects, which calls this method.
  /// </summary>
  public void OnAssignThemeToObjects()
  {
    // destroyed boards get the theme when they are built again
    if(staticBoard == null)
    {
      return ;
    }
    // Both textures are looked up once and shared by every material.
    Texture diffuse = ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_DIFFUSE);
    Texture bump =ThemeManager.Instance.GetThemeTexture(ThemeStructure.TILES_BUMP);
    
    staticBoard.material.SetTexture("_MainTex", diffuse);
    staticBoard.material.SetTexture("_BumpMap", bump);
    for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
    {
      dynamicBoards[l_dynamicBoardIndex].material.SetTexture("_MainTex", diffuse);
      dynamicBoards[l_dynamicBoardIndex].material.SetTexture("_BumpMap", bump);
      dynamicBoardsCombos[l_dynamicBoardIndex].material.SetTexture("_MainTex", diffuse);
      dynamicBoardsCombos[l_dynamicBoardIndex].material.SetTexture("_BumpMap", bump);
    }
  }
  
  /* -------------------------------------------------------------------------- */
  private void OnMahjongComboEvent(int p_tile1, int p_tile2)
  {
    // Puts the first tile of a collected pair on the lowest free combo board, in a vertical stack
    // at the left of the board, starting invisible so its callback can fade it in.
    MahjongManager mahjongManager = MahjongManager.Instance;
    MahjongGrid    mahjongGrid    = mahjongManager.mahjongGrid;
    
    MahjongRenderingComponent l_emptyDynamicBoard = null;
    int l_pos = 0;
    // Takes the first inactive slot. Because Update keeps active combos packed at low indices,
    // l_pos is also the stack height used below.
    for(l_pos=0; l_pos < 10; ++l_pos)
    {
      if(!dynamicBoardsCombos[l_pos].gameObject.activeSelf)
      {
        l_emptyDynamicBoard = dynamicBoardsCombos[l_pos];
        break;
      }
    }
    // All ten combo boards are busy, so the combo is logged and not shown.
    if(l_emptyDynamicBoard == null)
    {    
      Debug.LogError("No room for symbol combo. Tile1:" + p_tile1 + ", tile2:" + p_tile2);
      return ;
    }
    
    l_emptyDynamicBoard.resetState();
    l_emptyDynamicBoard.tile1 = p_tile1;
    l_emptyDynamicBoard.tile2 = p_tile2;
    l_emptyDynamicBoard.timeOfCreation = MahjongManager.Instance.GetCurrentTime();
    float k_xInc   = MahjongManager.Instance.l_xInc;
    float k_yInc   = MahjongManager.Instance.l_yInc;
    float k_zInc   = MahjongManager.Instance.l_zInc;
    float k_xStart = MahjongManager.Instance.l_xStart;
    // The fixed base height replaces the manager's l_yStart for combos only.
    float k_yStart = 420+210;
    float k_zStart = MahjongManager.Instance.l_zStart;
    
    
    // Starts 3.2 tile steps left of the grid origin. Each stacked combo sits two tile steps above
    // the previous one: slot 0 is at k_yStart + k_yInc, slot 2 at k_yStart + 5*k_yInc.
    float l_symbolX = k_xStart - 3.2f*k_xInc;
    float l_symbolY = k_yStart + k_yInc + 2f*k_yInc*l_pos;
    // One z step in front of the grid start, minus one more unit, so the combo draws in front of
    // the board tiles.
    float l_symbolZ = k_zStart + k_zInc - 1;
    
    float l_camOffSet = 0.0f;
    do
    {
      // Screen x in pixels of the candidate position, using the board camera.
      l_camOffSet = boardCamera.WorldToScreenPoint(new Vector3(l_symbolX, l_symbolY, l_symbolZ)).x;
      
      
  		/*
  		   - If the combo is out of screen, reposition the symbol
  		*/
  		if(l_camOffSet > 70)
  		{
  		  // Steps 5 world units left at a time until the projected x is at most 70 pixels.
  		  l_symbolX -= 5;
  		}
      
    }while(l_camOffSet > 70);
    
    // First symbol of the combo, just create the 3d models and place them.
    l_emptyDynamicBoard.addInstanceWithoutUpdatingMesh(mahjongGrid,
                                                       p_tile1, 
                                                       0, 
                                                       new Vector3(l_symbolX,
                                                                   l_symbolY,
                                                                   l_symbolZ),
                                                       UpdateBoardRenderingComponentsUVs);
    // Stores the combo's state for delegateComboOnUpdate: userFloat1 to 3 hold x, y and z,
    // userFloat4 the goal y, userFloat5 the last y drawn, and userFloat6 the elapsed slide time.
    l_emptyDynamicBoard.userFloat1 = l_symbolX;
    l_emptyDynamicBoard.userFloat2 = l_symbolY;
    l_emptyDynamicBoard.userFloat3 = l_symbolZ;
    l_emptyDynamicBoard.userFloat4 = l_symbolY;
    l_emptyDynamicBoard.userFloat5 = l_symbolY;
    // Goal and last y are equal and the elapsed time is already full, so no slide runs until
    // Update's compaction lowers userFloat4 and resets userFloat6.
    l_emptyDynamicBoard.userFloat6 = SymbolsBehaviour.TIME_FOR_COMBO_TRANSITION;
    
    l_emptyDynamicBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
    // Starts fully transparent; delegateComboOnUpdate sets alpha from the board's coefficient.
    l_emptyDynamicBoard.material.color = new Color(1,1,1,0);
    l_emptyDynamicBoard.gameObject.SetActive(true);
    // Set after activation; the combo callbacks act on the board once Update finds it active.
    l_emptyDynamicBoard.eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_COMBO;
  }
  /* -------------------------------------------------------------------------- */
  private void OnMahjongEvent(bool p_isAssociation, bool p_isAdvice, bool p_isUndo, int p_tile1, int p_tile2)
  {
    bool l_didDynamicTilesMatch = false;
    
  	// For any event, check if you want to match with tiles already instantiated, for mirror purposes.
    if(p_isUndo)
    {
    	// Only undo can cancel an animation: an undo of a pair still fading out after its
    	// association returns it straight to the static mesh instead of animating a second copy.
    	for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
    	{
    	  MahjongRenderingComponent l_testedDynamicBoard = dynamicBoards[l_dynamicBoardIndex];
    	  if(l_testedDynamicBoard.gameObject.activeSelf)
    	  {
    	    if(l_testedDynamicBoard.eventConcerned == MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION)
    	    {
    	      // The pair is matched in either order, since the undo may report the tiles swapped.
    	      if( (l_testedDynamicBoard.tile1 == p_tile1 && l_testedDynamicBoard.tile2 == p_tile2) ||
    	          (l_testedDynamicBoard.tile1 == p_tile2 && l_testedDynamicBoard.tile2 == p_tile1) )
    	      {
    	        // Set back symbols to static container
    	        staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile1);
    	        staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile2);
    	        // Only triangle indices change when quads are restored or collapsed, so TRIANGLES
    	        // is enough to refresh the static mesh.
    	        staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
    	        
    	        // Clears the board's timing and event state before hiding it, so a later event
    	        // starts from a clean board.
    	        l_testedDynamicBoard.resetState();
              l_testedDynamicBoard.gameObject.SetActive(false);
              l_didDynamicTilesMatch = true;
              
              break;
            }
          }
        }
      }
    }
    
    // Reached for association and advice, and for undo when no active association board showed
    // this pair.
    if(!l_didDynamicTilesMatch)
    {
      MahjongManager mahjongManager = MahjongManager.Instance;
      MahjongGrid    mahjongGrid    = mahjongManager.mahjongGrid;
      
      int l_pos = -1;
      // Picks the first hidden dynamic board; l_pos stays -1 when all ten are visible.
      for(int l_dynamicBoardIndex=0; l_dynamicBoardIndex<10; ++l_dynamicBoardIndex)
      {
        MahjongRenderingComponent l_testedDynamicBoard = dynamicBoards[l_dynamicBoardIndex];
        if(!l_testedDynamicBoard.gameObject.activeSelf)
        {
          l_pos = l_dynamicBoardIndex;
          break;
        }
      }
      // No free board: association and undo still change the static mesh, without animation, so
      // the displayed board keeps matching the grid, while advice is only decorative and is
      // dropped with a warning.
      if(l_pos == -1)
      {
        // If you are told to show a new association, you had better do it, no matter how many of them are currently displayed.
        if(p_isAssociation)
        {
          staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
          staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
          staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
        }
        else if(p_isUndo)
      	{
    	    staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile1);
    	    staticBoard.restoreInstanceWithoutUpdatingMesh(p_tile2);
    	    staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
      	}
      	else
    		{
        	Debug.LogWarning("No room into Symbols dynamic containers to insert Advice");
    		}
        return ;
      }
      
      // Static Board managed
      staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile1);
      staticBoard.degenerateInstanceWithoutUpdatingMesh(p_tile2);
      staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
      
      // Dynamic Board managed
      dynamicBoards[l_pos].resetState();
      dynamicBoards[l_pos].tile1 = p_tile1;
      dynamicBoards[l_pos].tile2 = p_tile2;
      dynamicBoards[l_pos].timeOfCreation = MahjongManager.Instance.GetCurrentTime();
		  
		  float k_xInc   = MahjongManager.Instance.l_xInc;
		  float k_yInc   = MahjongManager.Instance.l_yInc;
		  float k_zInc   = MahjongManager.Instance.l_zInc;
		  float k_xStart = MahjongManager.Instance.l_xStart;
		  float k_yStart = MahjongManager.Instance.l_yStart;
		  // The extra -1 matches FillStaticBoardInstances, so the dynamic quads land exactly on
		  // the static positions they replace.
		  float k_zStart = MahjongManager.Instance.l_zStart-1;
		   
		  // World position is the grid start plus the tile's grid coordinates times the step. For
		  // example, grid x of 4 gives k_xStart + 4*k_xInc.
		  float l_tile1X = k_xStart + k_xInc * mahjongGrid.getXOfTileAt(p_tile1);
		  float l_tile1Y = k_yStart + k_yInc * mahjongGrid.getYOfTileAt(p_tile1);
		  float l_tile1Z = k_zStart + k_zInc * mahjongGrid.getZOfTileAt(p_tile1);
		  float l_tile2X = k_xStart + k_xInc * mahjongGrid.getXOfTileAt(p_tile2);
		  float l_tile2Y = k_yStart + k_yInc * mahjongGrid.getYOfTileAt(p_tile2);
		  float l_tile2Z = k_zStart + k_zInc * mahjongGrid.getZOfTileAt(p_tile2);
		  // Instance 0 holds tile 1 and instance 1 holds tile 2. The advice callback relies on
		  // this when it treats vertices 0 to 3 and 4 to 7 as the two quads.
		  dynamicBoards[l_pos].addInstanceWithoutUpdatingMesh(mahjongGrid, 
		                                                      p_tile1, 
		                                                      0, 
		                                                      new Vector3(  l_tile1X,
		                                                                    l_tile1Y,
		                                                                    l_tile1Z),
		                                                       UpdateBoardRenderingComponentsUVs);
		  dynamicBoards[l_pos].addInstanceWithoutUpdatingMesh(mahjongGrid, 
		                                                      p_tile2, 
		                                                      1, 
		                                                      new Vector3(  l_tile2X,
		                                                                    l_tile2Y,
		                                                                    l_tile2Z),
		                                                      UpdateBoardRenderingComponentsUVs);
		  
      // FULL pushes the new positions and UVs, not just the triangle indices.
      dynamicBoards[l_pos].updateMesh(MahjongRenderingComponent.UpdateMesh.FULL);
		  // Undo starts invisible and delegateUndoOnUpdate raises alpha with the coefficient.
		  // Association and advice start opaque.
		  dynamicBoards[l_pos].material.color = new Color(1,1,1,p_isUndo ? 0 : 1);
		  dynamicBoards[l_pos].gameObject.SetActive(true);
		  if(p_isAssociation)
		  {
		    dynamicBoards[l_pos].eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ASSOCIATION;
		  }
		  else if(p_isUndo)
		  {
		    dynamicBoards[l_pos].eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_UNDO;
		  }
		  else if(p_isAdvice)
		  {
		    dynamicBoards[l_pos].eventConcerned = MahjongGrid.BoardEvent.BOARD_EVENT_NEW_ADVICE;
		    // For advice, records the resting z of each quad (vertex 0 for the first tile, vertex
		    // 4 for the second) and the layer step. The advice callback lifts both quads from
		    // these values.
		    dynamicBoards[l_pos].userFloat1 = dynamicBoards[l_pos].vertices[0].z;
      	  dynamicBoards[l_pos].userFloat2 = dynamicBoards[l_pos].vertices[4].z;
      	  dynamicBoards[l_pos].userFloat3 = k_zInc;
		  }
		}
  }
  
  /* -------------------------------------------------------------------------- */
  public void OnDestroyObjects()
  {
    if(dynamicBoards != null)
    {
      for(int i=0, n=dynamicBoards.Length; i<n; ++i)
      {
        // Every element is dereferenced, so this expects the array to have been filled completely
        // by OnInitializeObjects.
        dynamicBoards[i].freeMemory();
        dynamicBoards[i] = null;
      }
    } 
  	if(staticBoard != null)
  	{
  	  staticBoard.freeMemory();
  	  staticBoard = null;
  	}
    if(dynamicBoardsCombos != null)
    {
      for(int i=0, n=dynamicBoardsCombos.Length; i<n; ++i)
      {
        dynamicBoardsCombos[i].freeMemory();
        dynamicBoardsCombos[i] = null;
      }
    }
    // the next initialization builds the boards again
    dynamicBoards = null;
    dynamicBoardsCombos = null;
    isInitialized = false;
  } 
  /* -------------------------------------------------------------------------- */
  private void FillStaticArrays()
  {    
    int index = 0;
    for(index=0; index<4; ++index)
    {
      // All four normals point along -z, the same direction for every vertex of the flat quad.
      arrayNormalsSymbolsStatic[index].Set(0,0,-1);
    }
    
    Color32 color = new Color32(255,255,255,255);
    for(index=0; index<4; ++index)
    {
      arrayColorsSymbolsStatic[index] = color;
    }
    
    
    float l_xInc=MahjongManager.Instance.l_xInc;
    float l_yInc=MahjongManager.Instance.l_yInc;
    
    // Vertex order is top-left, top-right, bottom-left, bottom-right.
    // UpdateBoardRenderingComponentsUVs writes its four UVs in this same order, and the advice
    // callback assumes four vertices per quad.
    arrayVerticesSymbolsStatic[0].Set(-l_xInc,  l_yInc,   -1);
    arrayVerticesSymbolsStatic[1].Set( l_xInc,  l_yInc,   -1);
    arrayVerticesSymbolsStatic[2].Set(-l_xInc, -l_yInc,   -1);
    arrayVerticesSymbolsStatic[3].Set( l_xInc, -l_yInc,   -1);
    
    
    // Two triangles, (0,2,1) and (1,2,3), cover the quad and share the 1-2 diagonal, with the same
    // winding in both.
    arrayTrianglesSymbolsStatic[0] = 0;
    arrayTrianglesSymbolsStatic[1] = 2;
    arrayTrianglesSymbolsStatic[2] = 1;
    
    arrayTrianglesSymbolsStatic[3] = 1;
    arrayTrianglesSymbolsStatic[4] = 2;
    arrayTrianglesSymbolsStatic[5] = 3;
  }
  
  // STATIC EVENT HANDLERS ========================================================================
  private static void delegateAdviceOnUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    float newZ = 3f*Math.Abs((float)Math.Sin(p_coef*Math.PI))*p_currentBoard.userFloat3 + p_currentBoard.userFloat1;
    float newZ3 = 3f*Math.Abs((float)Math.Sin(p_coef*Math.PI))*p_currentBoard.userFloat3 + p_currentBoard.userFloat2;
    
    p_currentBoard.vertices[0].z = newZ;
    p_currentBoard.vertices[4].z = newZ3;
    p_currentBoard.vertices[1].z = newZ;
    p_currentBoard.vertices[5].z = newZ3;
    p_currentBoard.vertices[2].z = newZ;
    p_currentBoard.vertices[6].z = newZ3;
    p_currentBoard.vertices[3].z = newZ;
    p_currentBoard.vertices[7].z = newZ3;
    
    // Only z changes, so VERTICIES is enough.
    p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
    
    p_material.SetColor("_Color", new Color(1, 1, 1, 1));
  }
  /* -------------------------------------------------------------------------- */
  private static void delegateAdviceOffUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    delegateAdviceOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
    
    if(p_coef <= 0.0f)
    {
      // the dynamic models have decreased their displacement on the Z axis to fall back to the mesh. They can now degenerate themselves.
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile1))
      {
        // this is when events such as undo or association are fired. In that case the two newly visible symbols are already
        // visible on the dynamic boards, and the static one mustn't be updated.
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
      }
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile2))
      {
        // this is when events such as undo or association are fired. In that case the two newly visible symbols are already
        // visible on the dynamic boards, and the static one mustn't be updated.
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
      }
      p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
    }
  }
  /* -------------------------------------------------------------------------- */
  private static void delegateUndoOnUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    Color l_color = p_material.color;
    l_color.a = p_coef;
    p_material.color = l_color;
  }
  /* -------------------------------------------------------------------------- */
  private static void delegateUndoOffUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
    
    if(p_coef >= 1.0f)
    {
      // the dynamic models have decreased their visibility to nullify. They can now degenerate themselves.
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile1))
      {
        // this is when events such as undo or association are fired. In that case the two newly visible symbols are already
        // visible on the dynamic boards, and the static one mustn't be updated.
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
      }
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile2))
      {
        // this is when events such as undo or association are fired. In that case the two newly visible symbols are already
        // visible on the dynamic boards, and the static one mustn't be updated.
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
      }
      p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
    }
  }
  /* -------------------------------------------------------------------------- */
  private static void delegateAssociatedOnUpdate(float p_coef, 
                                                 Material p_material,
                                                MahjongRenderingComponent p_parentBoard,
                                                MahjongRenderingComponent p_currentBoard,
                                                MahjongRenderingComponent p_child,
                                                MahjongGrid p_mahjongGrid)
  {
    p_material.SetColor("_Color", new Color(1, 1, 1, Math.Max(0, 1.0f - ((Mathf.Max(0.66f, p_coef)-0.66f)*8))));
  }
  /* -------------------------------------------------------------------------- */
  private static void delegateAssociatedOffUpdate(float p_coef, 
                                                 Material p_material,
                                                MahjongRenderingComponent p_parentBoard,
                                                MahjongRenderingComponent p_currentBoard,
                                                MahjongRenderingComponent p_child,
                                                MahjongGrid p_mahjongGrid)
  {
    // Runs the fade curve on the way back.
    delegateAssociatedOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, null, p_mahjongGrid);
    
    // Like the advice and undo handlers, only tiles no longer associated go back to the static mesh.
    if(p_coef <= 0.0f)
    {
      // the dynamic models have decreased their visibility to nullify. They can now degenerate themselves.
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile1))
      {
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile1);
      }
      if(!p_mahjongGrid.isTileAssociated(p_currentBoard.tile2))
      {
        p_parentBoard.restoreInstanceWithoutUpdatingMesh(p_currentBoard.tile2);
      }
      p_parentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.TRIANGLES);
    }
  }
  
  /* -------------------------------------------------------------------------- */
  private static void delegateComboOnUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    Color l_color = p_material.color;
    l_color.a     = p_coef;
    p_material.color = l_color;
    
    float l_symbolGoalY = p_currentBoard.userFloat4;
    float l_symbolLastKnownY = p_currentBoard.userFloat5;
    if(l_symbolLastKnownY != l_symbolGoalY)
    {
      // Accumulates frame time in userFloat6, capped at the transition length.
      float l_elapsed = Mathf.Min(p_currentBoard.userFloat6+Time.deltaTime, TIME_FOR_COMBO_TRANSITION);
      p_currentBoard.userFloat6 = l_elapsed;
      if(l_elapsed >= TIME_FOR_COMBO_TRANSITION)
      {
      	l_symbolLastKnownY = l_symbolGoalY = p_currentBoard.userFloat4;
      }
      
      float l_symbolCurrentX = p_currentBoard.userFloat1;
      // The easing function is called with the elapsed time, the current start y, the remaining
      // change to the goal and the duration. Its result becomes the new last-known y, so each
      // frame eases from where the previous frame left off.
      float l_symbolCurrentY = l_symbolLastKnownY = EasingCurves.easeInQuad(l_elapsed, 
                                                                            l_symbolLastKnownY,
                                                                            l_symbolGoalY - l_symbolLastKnownY, 
                                                                            TIME_FOR_COMBO_TRANSITION);
      p_currentBoard.userFloat5 = l_symbolLastKnownY;
      float l_symbolCurrentZ = p_currentBoard.userFloat3;
      // Moves the single combo quad (instance 0) and pushes only vertex positions.
      p_currentBoard.UpdateInstancePosition(0, new Vector3(l_symbolCurrentX, l_symbolCurrentY, l_symbolCurrentZ));
      p_currentBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
    }
  }
  
  /* -------------------------------------------------------------------------- */
  private static void delegateComboOffUpdate(float p_coef, 
                                             Material p_material,
                                             MahjongRenderingComponent p_parentBoard,
                                             MahjongRenderingComponent p_currentBoard,
                                             MahjongRenderingComponent p_child,
                                             MahjongGrid p_mahjongGrid)
  {
    delegateUndoOnUpdate(p_coef, p_material, p_parentBoard, p_currentBoard, p_child, p_mahjongGrid);
  }
  /* -------------------------------------------------------------------------- */
	private void OnUpdateUVs()
	{
    OnInitializeObjects();
	}
  /* -------------------------------------------------------------------------- */
  private static void UpdateBoardRenderingComponentsUVs(MahjongGrid p_mahjongGrid, 
                                                        int p_tileIndex, 
                                                        int p_instanceIndex, 
                                                        Vector2[] p_diffuse, 
                                                        Vector2[] p_bump,
                                                        Vector4[] p_tangent)
  {  
    // locate the shape of the tile
    int l_shapeX = p_mahjongGrid.getTypeOfTileAt(p_tileIndex);

    // locate the value of the tile
    int l_shapeY = p_mahjongGrid.getValueOfTileAt(p_tileIndex);

    // compute diffuse/bump UV region offset thanks to grid shape x and y
    Vector4 l_UVRegionOffset = ThemeManager.ComputeUVForTile(l_shapeX, l_shapeY);
    
    float l_topX   = l_UVRegionOffset.x;
    float l_topY   = l_UVRegionOffset.y;
    float l_widthX = l_UVRegionOffset.z;
    float l_widthY = l_UVRegionOffset.w;
    
    // ST coordinates
    p_diffuse[p_instanceIndex].Set(l_topX,                    l_topY);
    p_bump[p_instanceIndex].Set(   l_topX,                    l_topY);
    // Post-increment steps to the next vertex of the quad after each write.
    p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
    p_diffuse[p_instanceIndex].Set(l_topX + l_widthX,         l_topY);
    p_bump[p_instanceIndex].Set(   l_topX + l_widthX,         l_topY);
    p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
    p_diffuse[p_instanceIndex].Set(l_topX,                    l_topY + l_widthY);
    p_bump[p_instanceIndex].Set(   l_topX,                    l_topY + l_widthY);
    p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
    p_diffuse[p_instanceIndex].Set(l_topX + l_widthX,         l_topY + l_widthY);
    p_bump[p_instanceIndex].Set(   l_topX + l_widthX,         l_topY + l_widthY);
    p_tangent[p_instanceIndex++].Set(1, 0, 0, 0);
    
    // tangents are 1.0f, 0.0f, 0.0f, 0.0f for symbols.
  }
  /* -------------------------------------------------------------------------- */
  private void FillStaticBoardInstances(MahjongGrid p_mahjongGrid)
  {
    int l_countOfTiles = p_mahjongGrid.getCountOfTiles();
    
    float k_xInc   = MahjongManager.Instance.l_xInc;
    float k_yInc   = MahjongManager.Instance.l_yInc;
    float k_zInc   = MahjongManager.Instance.l_zInc;
    float k_xStart = MahjongManager.Instance.l_xStart;
    float k_yStart = MahjongManager.Instance.l_yStart;
    // The -1 z offset is the same one OnMahjongEvent uses, so the static and dynamic quads overlap
    // exactly.
    float k_zStart = MahjongManager.Instance.l_zStart-1;
    
    for(int l_tileIndex=0; l_tileIndex<MahjongGrid.MAX_TILES; ++l_tileIndex)
  	{
  	  if(l_tileIndex < l_countOfTiles && !p_mahjongGrid.isTileAssociated(l_tileIndex))
  	  {
  	    float l_tile1X = k_xStart + k_xInc * p_mahjongGrid.getXOfTileAt(l_tileIndex);
  	    float l_tile1Y = k_yStart + k_yInc * p_mahjongGrid.getYOfTileAt(l_tileIndex);
  	    float l_tile1Z = k_zStart + k_zInc * p_mahjongGrid.getZOfTileAt(l_tileIndex);
  	    staticBoard.addInstanceWithoutUpdatingMesh(p_mahjongGrid, 
  	                                       l_tileIndex, 
  	                                       l_tileIndex, 
  	                                       new Vector3(l_tile1X,
  	                                                   l_tile1Y,
  	                                                   l_tile1Z),
  	                                      UpdateBoardRenderingComponentsUVs);
    	}
    	else
    	{
    	  // Empty or matched slots are collapsed instead of removed, so the mesh keeps MAX_TILES
    	  // fixed slots.
    	  staticBoard.degenerateInstanceWithoutUpdatingMesh(l_tileIndex);
    	}
    }
  }
  // --------------------------------------------------------------------------
  public Vector3[] GetStaticBoardPositionsData()
  {
    Vector3[] l_data = null;
    if(staticBoard != null)
    {
      l_data = staticBoard.vertices;
    }
    return l_data;
  }
  // --------------------------------------------------------------------------
  public void ForceStaticBoardToUpdateMesh()
  {
    staticBoard.updateMesh(MahjongRenderingComponent.UpdateMesh.VERTICIES);
  }
}
