using UnityEngine;

// This is the new order menu, designed to replace the side scrolling thing that we were previously using that was too complicate. Here
// we will use an architecture similar to that in the pause menu, where it slides on screen when we need it, and slides off when
// we're done. 
// * Each level needs to provide the suggested/baseline ordering for the order menu.
// * The team composition needs to drive the population of teammate buttons here.

[System.Serializable]
public class UIPosInfoOrder {
	public string name;
	public Rect teamOrderPos;
	public Rect orderHint;
	public int spacing = 5;
	public int spacingH = 25;
	public int slotsAcross = 6;
	public Rect windowPos;
	public Rect pickOrderPos;
	public Rect startPos;
}

[System.Serializable]
public class OrderButton {
	public Vector2 pos;
	public bool isPressed;
	public bool isUsed;
	public string name;
}

[System.Serializable]
[RequireComponent(typeof(LevelLogic))]
public class OrderMenu : MonoBehaviour {

    // UI positional data, indexed by platform, and next pointing to the platform's data
	public UIPosInfoOrder[] uiPoses;
	public UIPosInfoOrder uiPos;
	int slotW;
	int slotH;

    // need a pointer to the level we reside in
    LevelLogic logic;
	Tutorial tutObj;
    
    // animate between off-screen and fully on
    public Timer motionTimer;
    public bool isIn = true;
	
	OrderButton[] teamOrderButtons;
	bool buttonSelected = false;
	bool isUpToDate = false;
	
	public virtual void Start () {
        logic = (LevelLogic)this.gameObject.GetComponent(typeof(LevelLogic));
		tutObj = (Tutorial)this.gameObject.GetComponent(typeof(Tutorial));
        uiPos = uiPoses[(int)CurrentPlatform.GetPlatform()];
		InitTeamButtons();
        motionTimer.Reset();
    }
	
	public virtual void InitTeamButtons () {
		
		// make a button object for each team member other than the Rat King (index 0)
		System.Collections.Generic.List<GameObject> activeTeam = logic.activeTeam; // cached
		// Index 0 of the active team gets no button, so a team of one yields an empty array.
		teamOrderButtons = new OrderButton[activeTeam.Count - 1];
		
		slotW = (int)(uiPos.teamOrderPos.width + uiPos.spacing);
		slotH = (int)(uiPos.teamOrderPos.height + uiPos.spacingH);

		// Buttons are built from team index 1 onward, so button k stands for activeTeam[k + 1].
		for (int i = 1; i < activeTeam.Count; ++i) {
			teamOrderButtons[i-1] = new OrderButton();
			
			// button type is based on component attached
			if (activeTeam[i].gameObject.GetComponent(typeof(Cannon)) != null)
				teamOrderButtons[i-1].name = "C";
			else if (activeTeam[i].gameObject.GetComponent(typeof(Rope)) != null)
				teamOrderButtons[i-1].name = "R";
			
			teamOrderButtons[i-1].pos = GetButtonPos(i-1);
		}
	}
	
	// retrieve the 2d position of the requested button
	public virtual Vector2 GetButtonPos(int slot) {
		// Slots are laid out in reverse, so the last button takes the first grid cell. With 6
		// across, slot width 70 and 8 buttons, slot 0 has flatSpot 490, which puts it at column 1
		// of row 1.
		int flatSpot = (teamOrderButtons.Length - 1 - slot) * slotW;
		int modX = flatSpot % (slotW * uiPos.slotsAcross);
		int modY = (flatSpot / (slotW * uiPos.slotsAcross)) * slotH;
		return(new Vector2( uiPos.teamOrderPos.x + modX, uiPos.teamOrderPos.y + modY ));
	}
	
	// retrieve the slot of the requested button
	public virtual int GetButtonSlot(int button) {
		// This undoes GetButtonPos from the button's current pixel position, clamped to a valid
		// slot, so it works while the button is being dragged off the grid.
		int x = (int)Mathf.Round( (teamOrderButtons[button].pos.x - uiPos.teamOrderPos.x) / slotW );
		int y = (int)Mathf.Round( (teamOrderButtons[button].pos.y - uiPos.teamOrderPos.y) / slotH );
		int slot = (x % uiPos.slotsAcross) + y * uiPos.slotsAcross;
		slot = teamOrderButtons.Length - 1 - slot;
		return (Mathf.Min(Mathf.Max(slot,0),teamOrderButtons.Length-1));
	}
	
	public virtual void OnGUI() {
        GUI.skin = logic.uiPos.guiSkin;
		
		// Drawn only while paused for ordering and with no map on screen; the pause menu uses the
		// opposite ordering check.
		if (!logic.isPaused || !logic.isOrdering || logic.isMapShowing) return;
		
		// crank the knob
		float currentTimer = isIn? (motionTimer.duration - motionTimer.current) : motionTimer.current;
		float lerpT = Mathf.Sin((Mathf.PI/2)*currentTimer / motionTimer.duration);
		
		GUI.Box(new Rect((uiPos.windowPos.x + uiPos.windowPos.width) * lerpT - uiPos.windowPos.width,
						  uiPos.windowPos.y,
						  uiPos.windowPos.width,
						  uiPos.windowPos.height),
						  string.Empty,"window");
	
		if (!motionTimer.IsDone()) return;
		
		GUI.Label(uiPos.pickOrderPos, logic.levelList.GetCurrentLevel().shortName, "pick_order_title");
	
		if (teamOrderButtons.Length == 0){

			GUI.Label(uiPos.teamOrderPos,"No team for this level.","pick_order_none");

		} else{

			GUI.Label(uiPos.orderHint,"Drag to reorder your team","pick_order_hint");	
		}
		
		for (int i = 0; i < teamOrderButtons.Length; i++) {
			if (teamOrderButtons[i].isUsed) {
				continue;
			}
			
			if( teamOrderButtons[i].isPressed ) {
				teamOrderButtons[i].pos = logic.MouseGUIPos();
				teamOrderButtons[i].pos =  teamOrderButtons[i].pos - 0.5f*(new Vector2(uiPos.teamOrderPos.width,uiPos.teamOrderPos.height));
				DrawCursor(i); 
			}
			
			Rect r = new Rect(teamOrderButtons[i].pos.x,teamOrderButtons[i].pos.y,uiPos.teamOrderPos.width,uiPos.teamOrderPos.height);
			
			GUI.RepeatButton(r,string.Empty,(teamOrderButtons[i].name == "C")? "cannon_card" : "rope_card");
			
			// Only one button can be picked up per drag, because buttonSelected holds the grab
			// until the mouse is released.
			if( r.Contains(logic.MouseGUIPos()) && logic.IsButtonDown() && !buttonSelected ) {
				teamOrderButtons[i].isPressed = true;
				buttonSelected = true;
				teamOrderButtons[i].pos = logic.MouseGUIPos();
				teamOrderButtons[i].pos =  teamOrderButtons[i].pos - 0.5f*(new Vector2(uiPos.teamOrderPos.width,uiPos.teamOrderPos.height));
				// Buttons before the grabbed one shift one slot to close the gap it leaves.
				for (int k = 0; k < i; ++k) teamOrderButtons[k].pos = GetButtonPos(k + 1);
			}

			if( logic.IsButtonUp() && teamOrderButtons[i].isPressed ) {
				ChangeOrder(i);
				teamOrderButtons[i].isPressed = false;
				buttonSelected = false;
				MusicManager.GetInstance().PlayClick();
			}
		}	

		if (tutObj.ButtonBox(uiPos.startPos, "Start", "large_button_green")) {
			MusicManager.GetInstance().PlayClick();
			isIn = false;
			motionTimer.Reset();
		}
	}
	
	// draw a marker at the slot the dragged button would drop into.
	public virtual void DrawCursor(int button) {
		int mySlot = GetButtonSlot(button);
		Vector2 cursor = GetButtonPos(mySlot);
		GUI.Button(new Rect(cursor.x - 2, cursor.y - 2, 1, 40), string.Empty);
	}
	
	// move the dragged team member into the slot it was dropped on.
	public virtual void ChangeOrder(int button) {
		int mySlot = GetButtonSlot(button);
		
		// move your new spot back to active.
		GameObject member = logic.activeTeam[button+1];

		// pull from the table and reposition
		logic.activeTeam.RemoveAt(button + 1);
		// Appending a copy of the last member grows the list by one so the shift loop below has
		// room; the duplicate is then overwritten.
		logic.activeTeam.Add(logic.activeTeam[logic.activeTeam.Count-1]); // last guy moves to end
		
		// insert snugly behind the leader. everybody else needs to move up one.
		for (int i = (logic.activeTeam.Count - 2); i >= mySlot + 1; --i) logic.activeTeam[i+1] = logic.activeTeam[i];
		logic.activeTeam[mySlot+1] = member;
		
		// Buttons are rebuilt from the new order so their positions snap back to the grid.
		InitTeamButtons();
		
		logic.ResetTeamFollows();
		logic.SetLastOrder();
	}
	
	
    public virtual void Update() {
        motionTimer.Update();
        
        // Ordering ends only after the slide-out animation has finished.
        if (logic.isOrdering == true && isIn == false && motionTimer.IsDone()) {
            logic.isOrdering = false;
            logic.QuickUnPause();
        }
    }
}
