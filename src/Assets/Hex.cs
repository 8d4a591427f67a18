/*
 * Drives one board tile: its colour type, sprite kind, state flags, and the falling and shrinking
 * animations run in Update. An owner calls an initialize method first, which creates the state
 * holder and stores the manager and event manager that later calls use. drop starts or retargets a
 * fall; Update accelerates toward the goal and calls completeDrop once the goal is passed. A set
 * DELETING flag makes Update shrink the tile to zero scale and then call deleteHex. Both
 * animations first count down the shared delayFrames, and resetHex returns the object to a blank
 * start for reuse.
 */
using UnityEngine;
using System;
using UnityEngine.Assertions;
namespace Assets
{
	public class Hex : MonoBehaviour
	{
		/// <summary>
		/// Seconds the shrink takes; at 0.1 s the tile is at half of BASE_SCALE.
		/// </summary>
		static float TIME_TO_DELETE = 0.2f;
		/// <summary>
		/// World units per second squared; from rest the fall reaches the 250 cap after 250 / 400 =
		/// 0.625 s.
		/// </summary>
		static float ACCELERATION = 400.0f;
		static float TERMINAL_VELOCITY = 250;
	
		//Instance Variables
		private HexStateManager hexStateManager;
		private HexType hexType;
		private SpriteType spriteType;
		private HexManager hexManager;
		private HexEventManager eventManager;
	
		//physics and actions
		private Vector2 goalWorldPos;
		private Vector2 velocity;
		/// <summary>
		/// Frames to wait before a fall or shrink moves; if both are active, each block decrements
		/// it, so it drains by two per frame.
		/// </summary>
		public int delayFrames;
		private float deletingTime;
		/// <summary>
		/// Captured in Start; the shrink scales down from it and resetHex restores it.
		/// </summary>
		private Vector3 BASE_SCALE;
		
		public Material defaultSprite;
		public GameObject explodePrefab;
		public bool ignoreDelete; //may not want to delete when passing in replacements
	
		/// <summary>
		/// Every HexType value in declaration order, indexed by randomizeType and getRandomColor.
		/// </summary>
		static HexType[] hexTypes = (HexType[])Enum.GetValues(typeof(HexType));

		// Use this for initialization
		public void Start ()
		{
			BASE_SCALE = transform.localScale;
			
			
		}
		
		public void setToRubble() {
			setState(HexState.SELECTABLE, false);
			setHexType(HexType.RUBBLE);
		}
		
		/// <summary>
		/// The state holder is created only when absent, so flags set earlier through setState are
		/// kept.
		/// </summary>
		public void initializeHex(HexManager hexManager, HexEventManager eventManager, HexType hexType) {
			if (hexStateManager == null) {
				hexStateManager = new HexStateManager ();
			}
			this.hexManager = hexManager;
			this.eventManager = eventManager;
			this.hexType = hexType;
			this.spriteType = SpriteType.HEX;
			initializeHex (hexType);
			
		}
		
		/// <summary>
		/// Sets neither hexType nor SELECTABLE, so the tile keeps whatever type it already had.
		/// </summary>
		public void initializeBomb( HexManager hexManager, HexEventManager eventManager) {
			if (hexStateManager == null) {
				hexStateManager = new HexStateManager ();
			}
			this.hexManager = hexManager;
			this.eventManager = eventManager;
			
			this.spriteType = SpriteType.BOMB;
		}
		
		public void initializeUranium( HexManager hexManager, HexEventManager eventManager) {
			if (hexStateManager == null) {
				hexStateManager = new HexStateManager ();
			}
			this.hexManager = hexManager;
			this.eventManager = eventManager;
			
			this.spriteType = SpriteType.URANIUM;
		}
	
		public void initializeHex (HexType hexType)
		{
			setHexType (hexType);

			hexStateManager.setState (HexState.SELECTABLE, true);
		}
		
		public void setHexType(HexType hexType) {
			this.hexType = hexType;
			updateType ();
		}
		
		public void setHexManager(HexManager hexManager) {
			this.hexManager = hexManager;
		}
	
		/// <summary>
		/// Creates the holder on demand, so this may be called before any initialize method.
		/// </summary>
		public void setState (HexState s, bool state)
		{
			if (hexStateManager == null) {
				hexStateManager = new HexStateManager ();
			}
			hexStateManager.setState (s, state);
		}
		
		/// <summary>
		/// Has no null check: an initialize or setState call must come first.
		/// </summary>
		public bool getState(HexState s)
		{
			return hexStateManager.getState (s);
		}

		// Returns the position of the hex. 
		// 0, 0 is at the leftmost hex in the middle row
		public Vector2 getWorldPos ()
		{
			return gameObject.transform.position;
		}
		
		public HexType getHexType() {
			return hexType;
		}

		public void randomizeType ()
		{

			// Range's int maximum is exclusive, so indices run 0 to Length - 2 and the last
			// HexType value is never picked.
			int randInt = UnityEngine.Random.Range (0, hexTypes.Length - 1);
			hexType = hexTypes [randInt];
			updateType ();
		}
		
		private void updateType() {
			GetComponent<SpriteRenderer> ().sprite = SpriteManager.getHexSprite (hexType);
		}

		public bool isSelected ()
		{
			return hexStateManager.getState (HexState.SELECTED);
		}
		
		public SpriteType getSpriteType() {
			return spriteType;
		}

		public void select ()
		{
			hexStateManager.setState (HexState.SELECTED, true);
			// Shows the SELECTED sprite in place of the type sprite; deselect's updateType
			// restores the type sprite.
			GetComponent<SpriteRenderer> ().sprite = SpriteManager.getHexSprite (HexType.SELECTED);
			var p = gameObject.GetComponent<ParticleSystem> ();
			p.Play ();
			Assets.AudioManager.playSelectSound ();
		}

		public void deselect ()
		{
			hexStateManager.setState (HexState.SELECTED, false);
			updateType ();
			gameObject.GetComponent<ParticleSystem>().Stop ();
			hexManager.deselectHex (this);
		}
		
		public void delete() {
			hexStateManager.setState (HexState.DELETED, true);	
		}

		// goalWorldPos: world position to drop the hex to
		public void drop (Vector2 goalWorldPos)
		{

			// Only the first drop resets velocity; a call while already falling just moves the
			// goal and keeps the current speed.
			if (!hexStateManager.getState(HexState.FALLING)) {
				setState (HexState.FALLING, true);
				this.velocity = new Vector2(0, 0);
			}
			this.goalWorldPos = goalWorldPos;
		}

		// Update is called once per frame
		public void Update ()
		{

			//if it is deleting, we don't want to pause on the last frame the hexes are
			//popping since the HexManager set isPaused true
			if (hexManager.isPaused () && !hexManager.endingAnimation) {
				return;
			}

			if (hexStateManager.getState (HexState.FALLING)) {
				
				
				if (delayFrames > 0) {
					delayFrames--;
				} else {
					// Taken before this frame's step, so it holds the offset before moving, used
					// below to detect overshoot.
					Vector2 diff = goalWorldPos - (Vector2)(transform.position);
					Vector2 direction = diff.normalized;
					if (velocity.magnitude < TERMINAL_VELOCITY) {
						velocity = velocity + direction * ACCELERATION * Time.deltaTime;
					}
					
					//fix the speed to the TERMINAL_VELOCITY since it may have been exceeded
					//with the accelration
					if (velocity.magnitude > TERMINAL_VELOCITY) {
						velocity = TERMINAL_VELOCITY * direction;
					}

					transform.position = transform.position + (Vector3)velocity * Time.deltaTime;

					//check to see if we have passed the target
					if ((goalWorldPos - (Vector2)(transform.position)).y * diff.y < 0) {
						hexStateManager.setState (HexState.FALLING, false);
						transform.position = goalWorldPos;
						
						// Snapped to the goal and the flag cleared before notifying the manager,
						// which may issue a new drop.
						hexManager.completeDrop (this);
					}
				}
			}
			
			if (hexStateManager.getState (HexState.DELETING)) {
				
				if (delayFrames > 0) {
					delayFrames--;
				} else {
					
					deletingTime += Time.deltaTime;
	
					// E.g. deletingTime 0.05 gives 0.25, so the scale is 0.75 of BASE_SCALE; the
					// clamp keeps the scale at zero after 0.2 s.
					float scaleFactor = (deletingTime / TIME_TO_DELETE);
					if (scaleFactor > 1) {
						scaleFactor = 1;	
					}
					this.gameObject.transform.localScale = (1-scaleFactor) * BASE_SCALE;
					// Removal waits until the fall ends, so a tile deleted mid-fall stays
					// invisible until it lands.
					if (deletingTime >= TIME_TO_DELETE && !hexStateManager.getState(HexState.FALLING)) {
						hexStateManager.setState (HexState.DELETING, false);
						hexStateManager.setState (HexState.DELETED, true);
						hexManager.deleteHex (this);
					}
				}
			}
			
		}
		
		public static HexType getRandomColor() {
			// In auto test mode it always returns the first HexType.
			if (GameMaster.AUTO_TEST) {
				return hexTypes[0];
			}
			
			// Yields 0 to 3, so only the first four HexType values are picked.
			int randInt = UnityEngine.Random.Range (0, 4);
			return hexTypes [randInt];
		}
		
		public bool isDeleting() {
			return getState(HexState.DELETING);	
		}
		
		public bool isRubble() {
			return hexType == HexType.RUBBLE;
		}
		
		public bool getIsBomb() {
			return spriteType == SpriteType.BOMB;
		}
		
		/// <summary>
		/// Asks the manager whether this bomb goes off; if so, hides the sprite and spawns the
		/// explosion.
		/// </summary>
		public bool checkBomb() {
			bool exploded = hexManager.checkBomb(this);
			
			if (exploded) {
				explodeBomb();
			}
			
			return exploded;
		}
		
		public void explodeBomb() {
			GetComponent<SpriteRenderer> ().sprite = null;
			GameObject explode = Instantiate(explodePrefab);
			explode.transform.position = this.transform.position;
			// Keeps the tile's x and y and shifts only z by -5.
			explode.transform.position += new Vector3(0,0, -5);
			
		}
		
		public void resetHex() {
			// Runs first, while the old state holder still exists; it calls
			// hexManager.deselectHex, so hexManager must already be set.
			deselect ();
			GetComponent<ParticleSystem >().Stop ();
			GetComponent<ParticleSystem >().Clear ();
			
			
			if (getIsBomb()) {
				eventManager.removeBomb(this);
			}
			
			// A fresh holder clears every flag, SELECTABLE included, so the tile needs
			// initializing again before use.
			this.hexStateManager = new HexStateManager();
			velocity = new Vector2(0, 0);
			goalWorldPos = new Vector2(0f, 0f);
			delayFrames = 0;
			transform.position = Vector3.zero;
			transform.localScale = BASE_SCALE;
			deletingTime = 0; 
			updateType();
			GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 1f);
			eventManager.remove(this);
		}
		
		public void setToGoal() {
			// Rubble first clears SELECTABLE, then the sprite and tint set here override the
			// rubble look; resetHex sets the tint back to white.
			setToRubble();
			GetComponent<SpriteRenderer> ().sprite = SpriteManager.getHexSprite (HexType.SELECTED);
			GetComponent<SpriteRenderer> ().color = new Color (1f, 0.7647059f, 0, 1);

		}
		
		public override string ToString() {
			return "Hex{type=" + hexType + ", worldPos=" + getWorldPos() + "}";	
		}
	}
}
