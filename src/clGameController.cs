/*
 * Runs one puzzle level: it builds a grid of blob, jewel and star sprites, turns clicks into a
 * select-then-remove of connected groups, and drives falling cells, row insertion, winning and
 * losing. Clicks reach OnClickCell, which flood-fills a group with GetCellsForRemove and clears
 * it. NormalizeField then drops cells toward row 0, and the click may queue a new row. Update
 * waits out animationDelay, then collects jewels and stars on row 0, or else spends one queued
 * AddRow. InitializeLevel rebuilds field and resets the counters for each level, and UI buttons
 * call the On* handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class clGameController : MonoBehaviour {
	/// <summary>
	/// Smallest connected group OnClickCell will select or remove; a click on a smaller group does
	/// nothing and leaves any current selection in place.
	/// </summary>
	private static readonly int MIN_REMOVE_CELLS = 3;

	/// <summary>
	/// Row and column offsets: the first four are the orthogonal neighbours and the last four the
	/// diagonals; AddBlockedCells and GetCellsForRemove read only the first four.
	/// </summary>
	private static readonly int[,] steps = { { 0, 1 }, { 1, 0 }, { -1, 0 }, { 0, -1 }, {1, 1}, {-1, 1}, {1, -1}, {-1, -1} };
	
	public GameObject[] blobsPrefabs;
	public GameObject[] jewelsPrefabs;
	public GameObject[] starsPrefabs;
	public GameObject uiPausePanel;
	public GameObject uiLossPanel;
	public GameObject uiWinPanel;
	public GameObject uiTutorialPanel;
	public clStarsController uiHeaderStars;
	public dfLabel levelIdLabel;
	public dfLabel jewelsLabel;
	public clCheckbox musicButton;
	public clCheckbox soundButton;
	
	// Field
	private clFieldCell[][] field;
	/// <summary>
	/// Keys come from GetCellHash; Count is the number of jewels that must be collected to win the
	/// level.
	/// </summary>
	private HashSet<int> jewels; //ids for jewel cells
	/// <summary>
	/// Star positions as GetCellHash keys, filled by the level builders.
	/// </summary>
	private HashSet<int> stars;
	/// <summary>
	/// Filled only by AddBlockedCells during random generation, with each placed jewel or star and
	/// its four orthogonal neighbours, so later placements never overlap or touch them
	/// orthogonally.
	/// </summary>
	private HashSet<int> blockedCells; //moving from this cells is restricted
	/// <summary>
	/// Holds each column that received a jewel; only the star loop checks it, so stars never share
	/// a column with a jewel, while jewels may share columns with each other.
	/// </summary>
	private HashSet<int> blockedColumns; //jewels and stars can't be generated on this columns
	/// <summary>
	/// Seconds Update must still wait before scanning the field; NormalizeField and the normal path
	/// of AddRow raise it with Mathf.Max, so the longest pending animation sets the wait.
	/// </summary>
	private float animationDelay = 0.0f;
	/// <summary>
	/// Rows still to be inserted: OnClickCell adds one per removal on levels above 1, and Update
	/// spends one per pass in which nothing was collected.
	/// </summary>
	private int addRowQueue;

	/// <summary>
	/// Lets OnClickCell find the cell behind a clicked sprite; every builder registers each new
	/// sprite here.
	/// </summary>
	private Dictionary<GameObject, clFieldCell> spriteCellMap = new Dictionary<GameObject, clFieldCell>();
	public int fieldWidth = 10;
	public int fieldHeight = 20;
	public float cellWidth = 0.5f;
	public float cellHeight = 0.5f;

	/// <summary>
	/// Seconds of movement per row travelled, used both for falling cells and for row insertion.
	/// </summary>
	public float moveTime = 0.1f;

	// Level state
	private int levelId;
	private int collectedJewelsCount;
	private int collectedStarsCount;
	/// <summary>
	/// Next-level presses since the last scheduled ad; OnLevelComplete resets it once it reaches 4.
	/// </summary>
	private int nextLevelClicked = 0;
	private bool interstitialAd = false; //true if interstitial ad should be show on next level
	/// <summary>
	/// Set once a scene change starts, so Update stops reacting for the rest of this scene.
	/// </summary>
	private bool closingScene = false;
	
	public GoogleAnalyticsForApps ga;
	
	// Use this for initialization
	void Start () {
		Application.targetFrameRate = 60;
		Input.simulateMouseWithTouches = true;
		// Analytics are optional: if the tagged object or component is missing, the exception is
		// swallowed and ga stays null, which every tracking call checks.
		try {
			ga = GameObject.FindGameObjectWithTag(clTags.GOOGLE_ANALYTICS).GetComponent<CGoogleAnalytics>().analytics;
		} catch (System.Exception ex) {
			
		}
		// The level is built before the tutorial check, so a first-time tutorial opens over a
		// built field and stops time through ShowTutorial.
		InitializeLevel(clGameState.getInstance().currentLevelId);
		
		clGameState.getInstance().loadState();
		if (!clGameState.getInstance().isTutorialShowed()) {
			ShowTutorial();
			clGameState.getInstance().setTutorialShowed(true);
			clGameState.getInstance().saveState();
		}

		// The checkboxes hold the muted state, the inverse of the saved on flags.
		musicButton.isChecked = !clGameState.getInstance().isMusicOn();
		soundButton.isChecked = !clGameState.getInstance().isSoundsOn();
		// Exceptions from the audio singletons are swallowed so start-up carries on.
		try {
			clBackgroundMusicController.Instance.SetMute(musicButton.isChecked);
			clSoundsController.Instance.SetMute(soundButton.isChecked);
		} catch (System.Exception ex) {

		}

		// InitializeLevel has already run, so on level 1 an ad is only scheduled and a video
		// fetched; it shows when the next level is initialised.
		if (levelId == 1) {
			interstitialAd = true;
			HZVideoAd.fetch("default");
		}
	}
	
	// Update is called once per frame
	void Update () {	
		if (closingScene) {
			return;
		}

		// Escape first restores normal time, since the pause, win and loss panels leave timeScale
		// at 0, then leaves for level selection.
		if (Input.GetKey(KeyCode.Escape)) {
			Time.timeScale = 1.0f;
			closingScene = true;
			clSoundsController.Instance.PlayClick();
			clUtils.Instance.OpenScene(clScenes.SELECT_LEVEL_SCENE);
			return;
		}
		
		// While animations run nothing else happens; with timeScale at 0, deltaTime is 0 and this
		// countdown halts too.
		if (animationDelay > 0) {
			animationDelay -= Time.deltaTime;
			return;
		}
		
		bool jewelOrStarCollected = false;
		int countJewelsThisFrame = 0;
		// Any jewel or star on the bottom row is taken out of the grid at once and flown to its
		// header counter over one second.
		for (int j = 0; j < fieldWidth; ++j) {
			if (field[0][j] != null && field[0][j].type == clFieldCell.CellType.JEWEL) {
				iTween.MoveTo(field[0][j].sprite, iTween.Hash("x", 1.25f, "y", 5.8f, "time", 1, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
				field[0][j] = null;
				
				jewelOrStarCollected = true;
				++countJewelsThisFrame;
				
				// All jewels gon be collected on this frame, so no need to add new rows or end level yet
				if (collectedJewelsCount + countJewelsThisFrame == jewels.Count) {
					addRowQueue = 0;
				}
				
				StartCoroutine(OnJewelCollected());
			}
			else if (field[0][j] != null && field[0][j].type == clFieldCell.CellType.STAR) {
				iTween.MoveTo(field[0][j].sprite, iTween.Hash("x", -2.2f, "y", 5.8f, "time", 1, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
				field[0][j] = null;
				
				jewelOrStarCollected = true;
				// Stars are counted immediately, unlike jewels, so OnStarCollected only refreshes
				// the header.
				++collectedStarsCount;
				
				StartCoroutine(OnStarCollected());
			}
		}
		
		// Collection leaves holes in row 0, so the field is compacted first; a queued row waits
		// for a pass that collects nothing.
		if (jewelOrStarCollected) {
			NormalizeField();
		} else if (addRowQueue > 0) {
			--addRowQueue;
			AddRow();
		}
	}
	
	// Destroys current level and creates level with given id.
	private void InitializeLevel(int levelId) {
		if (ga != null) {
			ga.TrackAppview(clGAConsts.SCREEN_GAME + levelId);
		}
		
		// An ad scheduled earlier shows as this level starts: a video if one is ready, with the
		// next one fetched straight away, otherwise an interstitial.
		if (interstitialAd) {
			Debug.Log("Showing ads");
			if (HZVideoAd.isAvailable("default")) {
				HZVideoAd.show("default");
				HZVideoAd.fetch("default");
			} else {
				HZInterstitialAd.show("default");
			}
			interstitialAd = false;
		}
		
		// Seeding from the id makes every random choice while building repeat for the same level,
		// so a replay rebuilds the same layout.
		Random.seed = levelId * 10; // level id can't be zero
		
		//saving of last active level happens here
		clGameState gameState = clGameState.getInstance().loadState();
		gameState.saveLastActiveLevelId(levelId);
		gameState.saveState();
		// SetLevelId must run before the builders, because createRandomLevel reads the levelId
		// field.
		SetLevelId(levelId);
		collectedJewelsCount = 0;
		collectedStarsCount = 0;
		
		addRowQueue = 0;
		
		//destroy field and jewels
		
		if (field != null) {
			// Sprites of the previous level are destroyed before the arrays are replaced.
			for (int i = 0; i < fieldHeight; ++i) {
				if (field[i] == null) continue;
				for (int j = 0; j < fieldWidth; ++j) {
					if (field[i][j] != null) {
						Destroy(field[i][j].sprite);
					}
				}
			}
		}
		
		field = new clFieldCell[fieldHeight][];
		for (int i = 0; i < fieldHeight; ++i) {
			field[i] = new clFieldCell[fieldWidth];
		}
		
		// Level 1 has a fixed layout; every other level is generated from the seed.
		if (levelId == 1) {
			createFirstLevel();
		} else {
			createRandomLevel();
		}
		
		// Update jewels label
		UpdateJewelsLabel();
		UpdateStarsUI();
		
		uiPausePanel.SetActive(false);
		uiLossPanel.SetActive(false);
		uiWinPanel.SetActive(false);
		
		uiHeaderStars.SetStarsCount(0);
		
		// Pause, win and loss all set timeScale to 0, so a level rebuilt from one of those states
		// starts with time running again.
		Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// Fills only the bottom six rows, with one fixed jewel and three fixed stars. Blob colour
	/// follows i / 2, so rows 0-1 use prefab 0, rows 2-3 prefab 1 and rows 4-5 prefab 2; at least
	/// three blob prefabs are needed.
	/// </summary>
	private void createFirstLevel() {
		jewels = new HashSet<int>();
		jewels.Add(GetCellHash(5, 5));
		
		stars = new HashSet<int>();
		stars.Add(GetCellHash(4, 3));
		stars.Add(GetCellHash(2, 1));
		stars.Add(GetCellHash(1, 7));
		
		for (int i = 0; i < 6; ++i) {
			for (int j = 0; j < fieldWidth; ++j) {
				if (jewels.Contains(GetCellHash(i, j))) {
					field[i][j] = CreateJewelFieldCell(i, j);
				} else if (stars.Contains(GetCellHash(i, j))) {
					field[i][j] = CreateStarFieldCell(i, j);
				} else {
					field[i][j] = CreateBlobFieldCell(i, j, i / 2);
				}
				spriteCellMap[field[i][j].sprite] = field[i][j];
			}
		}

	}
	
	private void createRandomLevel() {
		Debug.Log("Start random level generation");
		jewels = new HashSet<int>();
		stars = new HashSet<int>();
		blockedCells = new HashSet<int>();
		blockedColumns = new HashSet<int>();
		
		// Jewel count grows by one every five levels, capped at 5: level 12 gives 12 / 5 + 1 = 3.
		int countJewels = System.Math.Min(5, levelId / 5 + 1);
		for (int i = 0; i < countJewels; ++i) {
			// The lowest row is 2 + levelId / 5, capped at 4, and the highest is 9, since integer
			// Random.Range excludes its upper bound; level 12 gives rows 4 to 9. Columns 1 to
			// fieldWidth - 2 keep jewels off the side edges.
			int x = Random.Range(System.Math.Min(4, 2 + levelId / 5), 10);
			int y = Random.Range(1, fieldWidth - 1);
			
			// Rejection sampling: keep drawing until the cell is neither taken nor orthogonally
			// next to an earlier jewel.
			while (blockedCells.Contains(GetCellHash(x, y))) {
				x = Random.Range(System.Math.Min(4, 2 + levelId / 5), 10);
				y = Random.Range(1, fieldWidth - 1);
			}
			
			jewels.Add(GetCellHash(x, y));
			blockedColumns.Add(y);
			AddBlockedCells(x, y);
		}
		
		// Always three stars, allowed one row higher than jewels (up to row 10) and kept out of
		// jewel columns as well as blocked cells.
		for (int i = 0; i < 3; ++i) {
			int x = Random.Range(System.Math.Min(4, 2 + levelId / 5), 11);
			int y = Random.Range(1, fieldWidth - 1);
			
			while (blockedCells.Contains(GetCellHash(x, y)) || blockedColumns.Contains(y)) {
				x = Random.Range(System.Math.Min(4, 2 + levelId / 5), 11);
				y = Random.Range(1, fieldWidth - 1);
			}
			
			stars.Add(GetCellHash(x, y));		
			AddBlockedCells(x, y);
		}
		
		// Every remaining cell in all rows gets a random blob, so a generated level starts with a
		// full grid.
		for (int i = 0; i < fieldHeight; ++i) {
			for (int j = 0; j < fieldWidth; ++j) {
				if (jewels.Contains(GetCellHash(i, j))) {
					field[i][j] = CreateJewelFieldCell(i, j);
				} else if (stars.Contains(GetCellHash(i, j))) {
					field[i][j] = CreateStarFieldCell(i, j);
				} else {
					field[i][j] = CreateBlobFieldCell(i, j, -1);
				}
				spriteCellMap[field[i][j].sprite] = field[i][j];
			}
		}
		Debug.Log("End random level generation");
	}
	
	/// <summary>
	/// Marks (x, y) and its four orthogonal neighbours; the loop reads only the first four step
	/// offsets.
	/// </summary>
	public void AddBlockedCells(int x, int y) {
		blockedCells.Add(GetCellHash(x, y));
		
		for (int k = 0; k < 4; ++k) {
			int toX = x + steps[k, 0];
			int toY = y + steps[k, 1];
			blockedCells.Add(GetCellHash(toX, toY));
		}
	}
	
	/// <summary>
	/// Packs a row and column into one int key: (5, 5) gives 5005. Keys stay distinct for columns 0
	/// to 999.
	/// </summary>
	public int GetCellHash(int i, int j) {
		return i * 1000 + j;
	}
		
	/// <summary>
	/// A negative blobIndex picks a random prefab; CellType must have a member named BLOB plus that
	/// index, since Enum.Parse throws for an unknown name.
	/// </summary>
	private clFieldCell CreateBlobFieldCell(int i, int j, int blobIndex) {
		if (blobIndex < 0) {
			blobIndex = Random.Range(0, blobsPrefabs.Length);
		}
		
		clFieldCell.CellType type = (clFieldCell.CellType) System.Enum.Parse(typeof(clFieldCell.CellType), "BLOB" + blobIndex, true);
		
		Vector2 position = GetCellPosition(i, j);
		
		GameObject spriteObject = (GameObject)Instantiate(blobsPrefabs[blobIndex], new Vector3(position.x, position.y, 0.0f), Quaternion.identity);
		return new clFieldCell(spriteObject, i, j, type);
	}
	
	/// <summary>
	/// The prefab is chosen at random for looks only; the cell type is always JEWEL, as STAR is for
	/// stars below.
	/// </summary>
	private clFieldCell CreateJewelFieldCell(int i, int j) {
		int jewelIndex = Random.Range(0, jewelsPrefabs.Length);
		
		Vector2 position = GetCellPosition(i, j);
		
		GameObject spriteObject = (GameObject)Instantiate(jewelsPrefabs[jewelIndex], new Vector3(position.x, position.y, 0.0f), Quaternion.identity);
		return new clFieldCell(spriteObject, i, j, clFieldCell.CellType.JEWEL);
	}
	
	private clFieldCell CreateStarFieldCell(int i, int j) {
		int starIndex = Random.Range(0, starsPrefabs.Length);
		
		Vector2 position = GetCellPosition(i, j);
		
		GameObject spriteObject = (GameObject)Instantiate(starsPrefabs[starIndex], new Vector3(position.x, position.y, 0.0f), Quaternion.identity);
		return new clFieldCell(spriteObject, i, j, clFieldCell.CellType.STAR);
	}
	
	/// <summary>
	/// Centres the grid on the world origin: with 10 columns of width 0.5, column 0 sits at x =
	/// -2.5 + 0.25 = -2.25 and column 9 at 2.25. Row 0 is the lowest, at y = -4.75 for 20 rows of
	/// height 0.5.
	/// </summary>
	public Vector2 GetCellPosition(int i, int j) {
		float beginX = -(fieldWidth * cellWidth / 2.0f);
		float x = beginX + j * cellWidth + cellWidth / 2.0f;
		
		float beginY = -(fieldHeight * cellHeight / 2.0f);
		float y = beginY + i * cellHeight + cellHeight / 2.0f;
		
		return new Vector2(x, y);
	}
	
	/// <summary>
	/// Lets cells fall toward row 0 to close gaps, column by column. firstNullCell[j] is the next
	/// free row in column j, and scanning rows upward, any cell above it drops into it. Example: a
	/// column holding rows 0 and 3 keeps row 0, then moves row 3 to row 1 over 0.1 * 2 = 0.2 s
	/// after a 0.5 s delay, so Update waits at least 0.7 s.
	/// </summary>
	public void NormalizeField() {
		int[] firstNullCell = new int[fieldWidth];
		
		for (int i = 0; i < fieldHeight; ++i) {
			for (int j = 0; j < fieldWidth; ++j) {
				if (field[i][j] == null) {
					continue;
				}
				
				if (firstNullCell[j] < i) {
					Vector2 position = GetCellPosition(firstNullCell[j], j);
					float time = moveTime * (i - firstNullCell[j]);
					animationDelay = Mathf.Max(animationDelay, time + 0.5f);
					field[i][j].mover.MoveToY(position.y, time, 0.5f);
					
					// The grid changes at once while the sprite is still animating, so later logic
					// already sees the new position.
					MoveCell(i, j, firstNullCell[j], j);
				}
				
				++firstNullCell[j];
			}
		}
	}
	
	/// <summary>
	/// Pushes every cell up one row, then slides a fresh random row into row 0. Rows are walked
	/// from the top down so that no cell moves onto one that has not moved yet.
	/// </summary>
	public void AddRow() {
		for (int i = fieldHeight - 1; i >= 0; --i) {
			for (int j = 0; j < fieldWidth; ++j) {
				if (field[i][j] == null) {
					continue;
				}
				
				GameObject sprite = field[i][j].sprite;
				clGameObjectMover gameObjectMover = field[i][j].mover;
				
				// A cell on the top row has nowhere to go. A jewel there loses the level and stops
				// the insertion, and any other cell is thrown off the board and its sprite
				// destroyed after 5 s.
				if (i + 1 >= fieldHeight) {
					if (field[i][j].type == clFieldCell.CellType.JEWEL) {
						// A fixed 3 s wait keeps Update idle while the field flies apart and
						// OnLevelFailed brings up the loss panel.
						animationDelay = 3.0f;
						PlayDestroyFieldAnimation();
						StartCoroutine(OnLevelFailed());
						return;
					} else {
						PlayDestroyCellAnimation(field[i][j]);
						Destroy(sprite, 5);
					}
				} else {
					Vector2 position = GetCellPosition(i + 1, j);
					gameObjectMover.MoveToY(position.y, moveTime, 0.0f);
					
					MoveCell(i, j, i + 1, j);
					animationDelay = Mathf.Max(animationDelay, moveTime);
				}
			}
		}
		
		for (int j = 0; j < fieldWidth; ++j) {
			field[0][j] = CreateBlobFieldCell(0, j, -1);
			
			GameObject sprite = field[0][j].sprite;
			spriteCellMap[sprite] = field[0][j];
			
			// Placed 10 units to the left, then tweened back over moveTime so the row slides in.
			sprite.transform.position = new Vector3(sprite.transform.position.x - 10.0f, sprite.transform.position.y, sprite.transform.position.z);
			iTween.MoveTo(sprite, iTween.Hash("x", sprite.transform.position.x + 10.0f, "time", moveTime, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear));
		}
		animationDelay = Mathf.Max(animationDelay, moveTime);
	}
	
	/// <summary>
	/// Throws every slot of the grid; PlayDestroyCellAnimation skips the empty ones.
	/// </summary>
	public void PlayDestroyFieldAnimation() {
		for (int i = 0; i < fieldHeight; ++i) {
			for (int j = 0; j < fieldWidth; ++j) {
				PlayDestroyCellAnimation(field[i][j]);
			}
		}
	}
	
	/// <summary>
	/// Hands the sprite to physics: its Rigidbody2D turns dynamic and gets a random, mostly upward
	/// push of 700 times (-1..1, 2..3). Blob colliders are disabled while stars and jewels keep
	/// theirs, and sorting order 100 draws the sprite above the board.
	/// </summary>
	public void PlayDestroyCellAnimation(clFieldCell fieldCell) {
		if (fieldCell == null) {
			return;
		}
		
		fieldCell.sprite.GetComponent<Rigidbody2D>().isKinematic = false;
		fieldCell.sprite.GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(2.0f, 3.0f)) * 700);
		if (fieldCell.type != clFieldCell.CellType.STAR && fieldCell.type != clFieldCell.CellType.JEWEL) {
			fieldCell.sprite.GetComponent<CircleCollider2D>().enabled = false;
		}
		fieldCell.sprite.GetComponent<SpriteRenderer>().sortingOrder = 100;
	}
	
	/// <summary>
	/// Two-step input: the first click on a group of at least MIN_REMOVE_CELLS selects it, and a
	/// click on any selected cell removes the whole group. The sprite must be in spriteCellMap,
	/// since the dictionary indexer throws otherwise.
	/// </summary>
	public void OnClickCell(GameObject cellGameObject) {
		// playing sound on click
		try {
			clSoundsController.Instance.PlayClick();
		} catch (System.Exception ex) {
			
		}
		
		clFieldCell cell = spriteCellMap[cellGameObject];
		ArrayList cellsForRemove = GetCellsForRemove(cell.i, cell.j);
		
		if (cellsForRemove.Count >= MIN_REMOVE_CELLS) {
			// Selection is stored per cell, so clicking any member of the selected group counts as
			// the confirming click.
			if (cell.selected) {
				// Remove these cells 
				foreach (clFieldCell forRemoveCell in cellsForRemove) {
					GameObject forRemove = field[forRemoveCell.i][forRemoveCell.j].sprite;
					forRemove.GetComponent<clBlobController>().Dissolve();
					Destroy(forRemove, 3.0f);
					// Sprites dissolve and are destroyed after 3 s, but their slots empty now so
					// NormalizeField can fill them.
					field[forRemoveCell.i][forRemoveCell.j] = null;
				}
				
				NormalizeField();
				
				// Unselect field
				for (int i = 0; i < fieldHeight; ++i) {
					for (int j = 0; j < fieldWidth; ++j) {
						if (field[i][j] == null) {
							continue;
						}
						field[i][j].selected = false;
					}
				}
				
				// Level 1 never grows; later levels queue one row per removal for Update to
				// insert.
				if (levelId > 1) {
					++addRowQueue;
				}
			} else {
				// Unselect field
				for (int i = 0; i < fieldHeight; ++i) {
					for (int j = 0; j < fieldWidth; ++j) {
						if (field[i][j] == null) {
							continue;
						}
						// Old highlights are turned off only on non-jewel cells that have a
						// clBlobController and a selection effect, and their glow start time is
						// reset to -1.
						if (field[i][j].type != clFieldCell.CellType.JEWEL) {
							if(field[i][j].sprite.GetComponent<clBlobController>())
								if (field[i][j].selected ) {
									GameObject selectedEffect = field[i][j].sprite.GetComponent<clBlobController>().selectedEffect;
									
									if (selectedEffect != null) {
										ParticleSystem ps = selectedEffect.GetComponent<ParticleSystem>();
										ps.Clear();
										selectedEffect.SetActive(false);
										field[i][j].sprite.renderer.material.SetFloat("_StartTimeGlow", -1.0f);
									}
								}
						}
						field[i][j].selected = false;
					}
				}
				
				// Select cells for removing
				foreach (clFieldCell forRemoveCell in cellsForRemove) {
					// The new group's particles restart, and the glow start time is set to the
					// current level time through the material's _StartTimeGlow.
					forRemoveCell.selected = true;
					GameObject selectedEffect = forRemoveCell.sprite.GetComponent<clBlobController>().selectedEffect;
					if (selectedEffect != null) {
						selectedEffect.SetActive(true);
						ParticleSystem ps = selectedEffect.GetComponent<ParticleSystem>();
						ps.Clear();
						ps.Play();
						forRemoveCell.sprite.renderer.material.SetFloat("_StartTimeGlow", Time.timeSinceLevelLoad);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the grid reference and the cell's own coordinates together; GetCellsForRemove reads
	/// neighbours from cell.i and cell.j, so both must agree. The source slot must hold a cell.
	/// </summary>
	public void MoveCell(int fromI, int fromJ, int toI, int toJ) {
		var target = field[fromI][fromJ];
		field[fromI][fromJ] = null;
		field[toI][toJ] = target;
		target.i = toI;
		target.j = toJ;
	}
	
	/// <summary>
	/// Breadth-first flood fill from row x, column y over orthogonal neighbours. A neighbour joins
	/// when IsRelated holds against the cell it was reached from, not the start cell, and used
	/// keeps any cell from being added twice. The result always contains the start cell, which must
	/// not be null.
	/// </summary>
	public ArrayList GetCellsForRemove(int x, int y) {
		ArrayList answer = new ArrayList();
		
		var used = new bool[fieldHeight][];
		for (int i = 0; i < fieldHeight; ++i) {
			used[i] = new bool[fieldWidth];
		}
		
		Queue<clFieldCell> bfsQueue = new Queue<clFieldCell>();
		bfsQueue.Enqueue(field[x][y]);
		answer.Add(field[x][y]);
		used[x][y] = true;
		
		while (bfsQueue.Count > 0) {
			var currentCell = bfsQueue.Dequeue();
			for (int k = 0; k < 4; ++k) {
				int toX = currentCell.i + steps[k, 0];
				int toY = currentCell.j + steps[k, 1];
				if (toX < 0 || toX >= fieldHeight || toY < 0 || toY >= fieldWidth) continue;
				if (used[toX][toY]) continue;
				if (field[toX][toY] == null) continue;
				if (currentCell.IsRelated(field[toX][toY])) {
					bfsQueue.Enqueue(field[toX][toY]);
					answer.Add(field[toX][toY]);
					used[toX][toY] = true;
				}
			}
		}
		
		return answer;
	}
	
	private IEnumerator OnJewelCollected() {
		// This one-second wait matches the flight to the header; only after it is the jewel
		// counted and the win checked, so the win panel opens once the last jewel lands.
		yield return new WaitForSeconds(1.0f);
		clSoundsController.Instance.PlayCatchSound();
		++collectedJewelsCount;
		UpdateJewelsLabel();
		if (collectedJewelsCount == jewels.Count) {
			OnLevelComplete();
		}
	}
	
	private IEnumerator OnStarCollected() {
		// The star was counted in Update; this only plays the sound and refreshes the header after
		// the flight.
		yield return new WaitForSeconds(1.0f);
		clSoundsController.Instance.PlayCatchSound();
		UpdateStarsUI();
	}
	
	public void OnHome(dfControl control, dfMouseEventArgs args) {
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_GAME,clGAConsts.EVENT_GAME_ACTION_MAIN_MENU,1);
		// Time is restored before leaving, because pause, win and loss all set timeScale to 0.
		Time.timeScale = 1.0f;
		clSoundsController.Instance.PlayClick();
		clUtils.Instance.OpenScene(clScenes.MAIN_MENU_SCENE);
	}
	
	public void OnLevels(dfControl control, dfMouseEventArgs args) {
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_GAME,clGAConsts.EVENT_GAME_ACTION_LEVELS,1);
		Time.timeScale = 1.0f;
		clSoundsController.Instance.PlayClick();
		clUtils.Instance.OpenScene(clScenes.SELECT_LEVEL_SCENE);
	}
	
	public void OnReplay(dfControl control, dfMouseEventArgs args) {
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_GAME,clGAConsts.EVENT_GAME_ACTION_REPEAT,1);
		// Replays are counted and saved before the same level is rebuilt; reaching 100 or more
		// replays reports the achievement.
		clGameState.getInstance().incReplays();
		
		if (clGameState.getInstance().getReplays() >= 100) {	
			clGameState.getInstance().addAchievement(clConsts.ACHIEVEMENT_DILIGENT);
			Social.ReportProgress(clConsts.ACHIEVEMENT_DILIGENT, 1.0, (bool b) => {});
		}
		
		clGameState.getInstance().saveState();
		
		clSoundsController.Instance.PlayClick();
		InitializeLevel(levelId);
	}
	
	public void OnNextLevel(dfControl control, dfMouseEventArgs args) {
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_GAME,clGAConsts.EVENT_GAME_ACTION_NEXT,1);
		clSoundsController.Instance.PlayClick();
		// Counts toward the ad schedule decided in OnLevelComplete and carried out by
		// InitializeLevel.
		++nextLevelClicked;
		InitializeLevel(levelId + 1);
	}
	
	private void OnLevelComplete() {
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_WIN_RATE,clGAConsts.EVENT_WIN_RATE_ACTION_WIN+levelId,1);
		// Once four or more next-level presses have built up since the last ad, one is scheduled
		// for the next InitializeLevel, unless one is already pending.
		if (!interstitialAd && nextLevelClicked >= 4) {
			nextLevelClicked = 0;
			interstitialAd = true;
		}
		
		clSoundsController.Instance.PlayWinSound();
		// Stops time, fades in the win panel and records the result: the star count is saved both
		// as score and as stars, the next level is unlocked and the total score is reported.
		Time.timeScale = 0.0f;
		uiWinPanel.SetActive(true);
		dfTweenFloat winTween = uiWinPanel.GetComponent<dfTweenFloat>();
		winTween.StartValue = 0;
		winTween.EndValue = 1;
		winTween.Play();
		
		clStarsController starsController = uiWinPanel.GetComponent<clStarsController>();
		starsController.SetStarsCount(this.collectedStarsCount);
		
		//saving score and achievements
		clGameState gameState = clGameState.getInstance();
		gameState.loadState();
		gameState.saveLevelScore(levelId, collectedStarsCount);
		gameState.saveLevelStars(levelId, collectedStarsCount);
		gameState.unlockLevelId(levelId + 1);
		gameState.updateScore();
		Social.ReportScore(gameState.getTotalScore(), clConsts.LEADERBOARD_ID, (bool b) => {
			Debug.Log("Score report result:" + b);
		});
		
		if (collectedStarsCount == 3) {
			gameState.addAchievement(clConsts.ACHIEVEMENT_SUPER);
			Social.ReportProgress(clConsts.ACHIEVEMENT_SUPER, 1.0, (bool b) => {});
		}
		
		if (collectedStarsCount == 0) {
			gameState.addAchievement(clConsts.ACHIEVEMENT_UNFORTUNATE);
			Social.ReportProgress(clConsts.ACHIEVEMENT_UNFORTUNATE, 1.0, (bool b) => {});
		}
		if (gameState.getUnlockedLevelId() > 80) {	
			gameState.addAchievement(clConsts.ACHIEVEMENT_SPECIALIST);
			Social.ReportProgress(clConsts.ACHIEVEMENT_SPECIALIST, 1.0, (bool b) => {});
		}
		
		if (gameState.getTotalScore() >= 240) {	
			gameState.addAchievement(clConsts.ACHIEVEMENT_EXPERT);
			Social.ReportProgress(clConsts.ACHIEVEMENT_EXPERT, 1.0, (bool b) => {});
		}
		
		gameState.saveState();
	}
	
	private void ShowTutorial() {
		Time.timeScale = 0.0f;
		uiTutorialPanel.SetActive(true);
	}
	
	public void OnCloseTutorial(dfControl control, dfMouseEventArgs args) {
		Time.timeScale = 1.0f;
		uiTutorialPanel.SetActive(false);
	}
	
	private IEnumerator OnLevelFailed() {
		// The lose sound plays at once; the panel waits 1.5 s of scaled time so the thrown cells
		// are seen before time stops.
		ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_WIN_RATE,clGAConsts.EVENT_WIN_RATE_ACTION_LOSE+levelId,1);
		clSoundsController.Instance.PlayLoseSound();
		yield return new WaitForSeconds(1.5f);
		Time.timeScale = 0.0f;
		uiLossPanel.SetActive(true);
		dfTweenFloat lossTween = uiLossPanel.GetComponent<dfTweenFloat>();
		lossTween.StartValue = 0;
		lossTween.EndValue = 1;
		lossTween.Play();
	}
	
	public void OnPauseGame(dfControl control, dfMouseEventArgs args) {
		// Pause or resume is chosen from Time.timeScale alone, so when another panel has already
		// stopped time, this call takes the resume branch.
		if (Time.timeScale > 0.00001f) {
			ga?.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS,clGAConsts.EVENT_LABEL_GAME,clGAConsts.EVENT_GAME_ACTION_PAUSE,1);
			Time.timeScale = 0.0f;
			uiPausePanel.SetActive(true);
			dfTweenFloat pauseTween = uiPausePanel.GetComponent<dfTweenFloat>();
			pauseTween.StartValue = 0;
			pauseTween.EndValue = 1;
			pauseTween.Play();
		} else {
			Time.timeScale = 1.0f;
			uiPausePanel.SetActive(false);
		}
	}
	
	public void SetLevelId(int levelId) {
		this.levelId = levelId;
		levelIdLabel.Text = levelId.ToString();
	}
	
	public void UpdateJewelsLabel() {
		// Shows collected over total, for example 2/3.
		jewelsLabel.Text = collectedJewelsCount + "/" + jewels.Count; 
	}
	
	public void UpdateStarsUI() {
		uiHeaderStars.SetStarsCount(collectedStarsCount);
	}
	
	public void OnMusicClick(dfControl control, dfMouseEventArgs args) {
		musicButton.OnCheckboxClick();
		clGameState.getInstance().saveMusicSettings(!musicButton.isChecked);
		clGameState.getInstance().saveState();
		clBackgroundMusicController.Instance.SetMute(musicButton.isChecked);
	}

	public void OnSoundClick(dfControl control, dfMouseEventArgs args) {
		soundButton.OnCheckboxClick();
		clGameState.getInstance().saveSoundsSettings(!soundButton.isChecked);
		clGameState.getInstance().saveState();
		clSoundsController.Instance.SetMute(soundButton.isChecked);
	}
	
}
