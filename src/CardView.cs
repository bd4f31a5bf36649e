/*
 * Presents one card sprite and handles its motion and input. Animate queues tweens that run one at
 * a time from Update: StartAnimation reparents the card and records the start pose, Animating
 * eases between poses each frame, and SnapToAnimationEnd lands the final pose, fires the callback
 * and starts the next entry, after its delay if it has one. Mouse events go out through the
 * manipulation callbacks, so the caller decides when a press counts and when dragging begins. The
 * glow pulse and the invalid-move shake share the _increment direction flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardView : MonoBehaviour {

	/// <summary>
	/// Queue entry: the target pose, the callback to run when it lands, and the seconds to wait
	/// once it reaches the head of the queue.
	/// </summary>
	struct CardAnimation {
		private CardAnimationParams _to_params;
		private CardAnimationEvent _onComplete;
		private float _animationDelay;
		
		public CardAnimationParams to_params { get {return _to_params;} set {_to_params = value;} }
		public CardAnimationEvent onComplete { get {return _onComplete;} set {_onComplete = value;} }
		public float animationDelay { get {return _animationDelay;} set {_animationDelay = value;} }
	}

	/// <summary>
	/// First-in, first-out list of pending tweens; index 0 is the one running or waiting on its
	/// delay.
	/// </summary>
	private List<CardAnimation> _cardAnimations = new List<CardAnimation>();

	private float _startingTime;
	private float _endTime;
	/// <summary>
	/// _animateCard is true only while a tween is interpolating; _isAnimating stays true from the
	/// first queued entry until the queue empties, delays included, and it blocks presses and new
	/// shakes.
	/// </summary>
	private bool _animateCard = false;
	private bool _isAnimating = false;
	private bool _isDragging = false;

	private bool _isSelected = false;
	private bool _isMouseDown = false;

	private Vector3 _prevMousePos;
	private Camera _cam;

	private float _cardWidth;
	private float _cardHeight;
	private SpriteRenderer _frontCard;
	private SpriteRenderer _backCard;
	private SpriteRenderer _cardGlow;
    private bool _isGlowing;
    private float _colorVariation;
    private Color _auxColor;
    private bool _invalidMove;
    /// <summary>
    /// _startingXPos is the x the shake swings around and returns to; _count is the number of
    /// swings completed so far.
    /// </summary>
    private float _startingXPos;
    private int _count;
    private Vector3 _auxPos;

    private static float HINT_COLOR_STEP = 0.05f;
    
    public delegate void CardAnimationEvent(CardAnimationParams to_params);
    public delegate void CardManipulationEvent(CardView card, Vector3 pos);
	private CardManipulationEvent _cardManipulationValidate;
	private CardManipulationEvent _cardClick;
	private CardManipulationEvent _cardManipulationStart;
	private CardManipulationEvent _cardManipulationDelta;
	private CardManipulationEvent _cardManipulationEnd;


	/// <summary>
	/// World-space distance the pointer must move from the press point before CardManipulationStart
	/// is raised.
	/// </summary>
	private static float CARD_DRAG_THRESHOLD = 0.09f;
	private bool _increment = true;



	/// <summary>
	/// Arms click and drag handling. The press point recorded here is what OnMouseDrag measures
	/// from and what Dragging uses as its first previous position.
	/// </summary>
	public void MouseDownValidated() {
		_isMouseDown = true;
		_prevMousePos = _cam.ScreenToWorldPoint(Input.mousePosition);
	}

	public void InvalidMove() {
		// Ignored while a tween queue is active. A shake already in progress is first put back on
		// its start x, so the new shake is centred on the rest position rather than on a mid-swing
		// offset.
		if (!_isAnimating) {
			if (_invalidMove) {
				_invalidMove = false;

				_auxPos = this.transform.localPosition;
				_auxPos.x = _startingXPos;
				this.transform.localPosition = _auxPos;
			}

			_startingXPos = this.transform.localPosition.x;
			_count = 0;
			_increment = true;

			_invalidMove = true;

			SolitaireLog.Log("INVALID MOVE: " + _startingXPos + " " + _count + " " + _increment);
		}
	}
	
	public CardManipulationEvent CardManipulationValidate
	{
		set { _cardManipulationValidate = value; }
	}

	public CardManipulationEvent CardClick
	{
		set { _cardClick = value; }
	}

	public CardManipulationEvent CardManipulationStart
	{
		set { _cardManipulationStart = value; }
	}

	public CardManipulationEvent CardManipulationDelta
	{
		set { _cardManipulationDelta = value; }
	}

	public CardManipulationEvent CardManipulationEnd
	{
		set { _cardManipulationEnd = value; }
	}

	public float CardWidth
	{
		get { return _cardWidth; }
	}

	public float CardHeight
	{
		get { return _cardHeight; }
	}

	public bool IsDragging
	{
		set { _isDragging = value; }
	}

	public bool IsSelected
	{
		// Selected cards get a fixed tint on the front face; deselecting restores white.
		set {
			_isSelected = value;
			if (!_isSelected)
				_frontCard.color = Color.white;
			else
				_frontCard.color = new Color(0.9647059f, 0.9254902f, 0.5176471f);
		}
	}

    public bool IsGlowing {
        get {
            return _isGlowing;
        }

        set {
            _isGlowing = value;
            // Setting false only stops the pulse in Update; the glow renderer stays visible until
            // ResetCardGlow.
            if (_isGlowing) {
                _cardGlow.enabled = true;
            }
        }
    }
	//-----------------------------------------------
	// Supporting functions
	//-----------------------------------------------
	
	void Awake () {
		// Width and height come from the collider's world-space bounds.
		_cardWidth = GetComponent<Collider>().bounds.size.x;
		_cardHeight = GetComponent<Collider>().bounds.size.y;

		if (_frontCard == null)
		{
			_frontCard = transform.Find("front").GetComponent<SpriteRenderer>();
			_backCard = transform.Find("back").GetComponent<SpriteRenderer>();
			_cardGlow = transform.Find("glow").GetComponent<SpriteRenderer>();
			// The glow starts hidden, and IsGlowing turns it on.
			_cardGlow.enabled = false;
		}

		if (_cam == null)
		{
			_cam = Camera.main;
		}
	}

	public void UpdateCardFrontFace(Sprite img) {
		_frontCard.sprite = img;
	}

	public void UpdateCardBackFace(Sprite img) {
		_backCard.sprite = img;
	}

	//-----------------------------------------------
	// Mono MonoBehaviour functions
	//-----------------------------------------------

	void Update() {
		if (_animateCard) {
			Animating();
		}
		if (_isDragging) {
			Dragging();
		}
        if (_isGlowing) {
            Glowing();
        }

        if (_invalidMove) {
            InvalidMoveAnimation();
        }
	}

	void Animating()
	{
		CardAnimation anim = _cardAnimations[0];

		// Assigning through the to_params property compiles only if CardAnimationParams is a
		// reference type, so the time added here stays in the queued entry for later frames.
		anim.to_params.currTime += Time.deltaTime;

		// Once past the end time the pose is snapped exactly instead of staying at the last
		// interpolated frame.
		if (anim.to_params.currTime >= _endTime)
		{
			_animateCard = false;
			SnapToAnimationEnd(anim);
			return;
		}

		// Progress runs from 0 to 1 over the duration. Example: start 10 s, duration 0.5 s,
		// currTime 10.25 s gives 0.5, which EaseInOut keeps at 0.5, while 0.1 maps to 0.028.
		float currLerpingTime = (anim.to_params.currTime - _startingTime)/anim.to_params.duration;
		
		float t = EaseInOut(currLerpingTime);
		
		transform.localRotation = Quaternion.Lerp(anim.to_params.fromRot, anim.to_params.toRot, t);
		transform.localPosition = Vector3.Lerp(anim.to_params.fromPos, anim.to_params.toPos, t);
	}

	void Dragging()
	{
		Vector3 currMousePos = _cam.ScreenToWorldPoint(Input.mousePosition);
		// The delta is measured from the previous frame's pointer, so on the first drag frame it
		// covers everything since the press and the card jumps to stay under the pointer.
		Vector3 mDelta = currMousePos - _prevMousePos;
		_prevMousePos = currMousePos;

		transform.position += mDelta;
		_cardManipulationDelta(this, mDelta);
	}

    private void Glowing()
    {
        _auxColor = _cardGlow.color;
        // Alpha maps _colorVariation 0..1 onto 0.5..1. At 0.05 per frame a full fade up or down
        // takes 20 frames, so the pulse speed follows the frame rate.
        _auxColor.a = _colorVariation * 0.5f + 0.5f;
        _cardGlow.color = _auxColor;

        if (_increment)
            _colorVariation += HINT_COLOR_STEP;
        else
            _colorVariation -= HINT_COLOR_STEP;

        if (_colorVariation >= 1f)
        {
            _increment = false;
        }
        else if (_colorVariation <= 0f)
            _increment = true;
    }

    /// <summary>
    /// Moves 0.1 per frame. With exact values from x0 the path is x0+0.1, x0, x0-0.1 (first swing
    /// counted), x0, x0+0.1 and so on; the third drop below x0 ends the shake and restores x0.
    /// </summary>
    private void InvalidMoveAnimation() {
        _auxPos = this.transform.localPosition;
        if (_increment)
            _auxPos.x += 0.1f;
        else
            _auxPos.x -= 0.1f;

        this.transform.localPosition = _auxPos;
        if (_auxPos.x > _startingXPos)
        {
            _increment = false;
        }
        else if (_auxPos.x < _startingXPos) {
            _count++;
            _increment = true;
        } 

        if (_count == 3)
        {
            _invalidMove = false;
            _auxPos.x = _startingXPos;
            this.transform.localPosition = _auxPos;
        }
    }

	//-----------------------------------------------
	// Support: animation
	//-----------------------------------------------

	public void Animate(CardAnimationParams to_params, CardAnimationEvent onComplete, float delay = 0f)
	{
		CardAnimation anim = new CardAnimation();
		anim.to_params = to_params;
		anim.onComplete = onComplete;
		anim.animationDelay = delay;

		_cardAnimations.Add(anim);

		// Only the first entry added to an idle queue starts here; later entries wait for
		// SnapToAnimationEnd to start them.
		if (_cardAnimations.Count == 1 && !_isAnimating)
		{
			_isAnimating = true;

			if (anim.animationDelay <= 0)
			{
				StartAnimation();
			}
			else
			{
				// Invoke finds the method by its name, so renaming StartAnimation breaks delayed
				// starts.
				Invoke("StartAnimation", anim.animationDelay);
			}
		}
    }

    private void StartAnimation()
	{
		CardAnimation anim = _cardAnimations[0];
		// Reparenting keeps the world pose, so the local from-pose captured below is in the new
		// parent's space, which is where toPos and toRot apply.
		transform.parent = anim.to_params.Parent;

		if (anim.to_params.duration == 0)
		{
			SnapToAnimationEnd(anim);
		}
		else
		{
			CardAnimationParams newParams = anim.to_params;
			// initialize tweening parameters
			newParams.currTime = Time.time;
			newParams.fromRot = transform.localRotation;
			newParams.fromPos = transform.localPosition;

			_startingTime = newParams.currTime;
			_endTime = _startingTime + newParams.duration;

			// start animation
			_animateCard = true;
		}
	}

	void SnapToAnimationEnd(CardAnimation anim) {
		transform.localPosition = anim.to_params.toPos;
		transform.localRotation = anim.to_params.toRot;
		
		// List.Remove matches by field-wise struct equality, which finds this copy of the head
		// entry.
		_cardAnimations.Remove(anim);
		// The callback runs after removal but while _isAnimating is still true. An Animate call
		// made inside it therefore only enqueues its entry, and the branch below starts it.
		anim.onComplete(anim.to_params);

		if (_cardAnimations.Count > 0)
		{
			anim = _cardAnimations[0];
			
			if (anim.animationDelay <= 0)
			{
				StartAnimation();
			}
			else
			{
				Invoke("StartAnimation", anim.animationDelay);
			}
		} 
		else
		{
			_isAnimating = false;
		}
	}

	//-----------------------------------------------
	// Animation support functions
	//-----------------------------------------------
	float Linear(float t)
	{
		return t;
	}
	float EaseIn(float t)
	{
		return 1 - Mathf.Cos(t * Mathf.PI * 0.5f);
	}
	float EaseOut(float t)
	{
		return Mathf.Sin(t * Mathf.PI * 0.5f);
	}
	float EaseInOut(float t)
	{
		// Smoothstep: 0 and 1 map to themselves, with zero slope at both ends.
		return t * t * (3 - 2 * t);
	}
	float EaseInOutSmooth(float t)
	{
		// Quintic smootherstep, flat in its first and second derivatives at 0 and 1.
		return t * t * t * (t * (6.0f * t - 15.0f) + 10.0f);
	}

	//-----------------------------------------------
	// Event treatment
	//-----------------------------------------------
	void OnMouseDown() {
        // Presses are ignored during tweens and shakes; otherwise the validate callback decides
        // whether the press counts.
        if (!_isAnimating)
        {
            if (!_invalidMove)
            {
                _cardManipulationValidate(this, this.transform.position);
            }
        }
	}

	void OnMouseDrag()
	{
		if (_isMouseDown && !_isDragging)
		{
			Vector3 currMousePos = _cam.ScreenToWorldPoint(Input.mousePosition);

			float xDrag = Mathf.Abs(currMousePos.x - _prevMousePos.x);
			float yDrag = Mathf.Abs(currMousePos.y - _prevMousePos.y);
			float mDragMag = Mathf.Sqrt(xDrag * xDrag + yDrag * yDrag);

			// Example: a move of 0.06 in x and 0.08 in y gives 0.1, which is above 0.09, so start
			// fires. This repeats on each drag event until IsDragging is set true.
			if (mDragMag > CARD_DRAG_THRESHOLD)
			{
				_cardManipulationStart(this, this.transform.position);
			}
		}
	}


	void OnMouseUp() {
		if (_isMouseDown)
		{
			_isMouseDown = false;
			if (_isDragging)
			{
				_isDragging = false;
				_cardManipulationEnd(this, this.transform.position);
			}
			else
			{
				Vector3 currMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A click reports the pointer's x and y, with z offset from the card by
				// GameOptions.CARD_Z_OFFSET.
				_cardClick(this, new Vector3(currMousePos.x, currMousePos.y, this.transform.position.z + GameOptions.CARD_Z_OFFSET));
			}
		}
	}

    public void ResetCardGlow() {
        _isGlowing = false;
        _cardGlow.enabled = false;
        _colorVariation = 0;
        // This also resets the _increment flag that InvalidMoveAnimation uses.
        _increment = true;
    }
}
