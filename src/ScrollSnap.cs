/*
 * Turns a horizontal ScrollRect into a paged carousel. On the first active Update it records one
 * snap position per content child, and after each drag it picks a neighbouring page and eases the
 * content toward it. Page changes go through UpdatePage, which clamps the index and tells the
 * sibling PantyItemManager to show that item. Inertia is switched off so that only this script's
 * easing moves the content after release.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Must Load at ExploreMenu/MainBG/SlotImageBG as extra Components ( Not a child, ) 
/// </summary>

[ RequireComponent( typeof(ScrollRect ) ) ]

public class ScrollSnap : MonoBehaviour , IDragHandler , IBeginDragHandler , IEndDragHandler
{
	/// <summary>
	/// Set when a target is chosen, and cleared once the content is within 1.3 units of it or a new
	/// drag starts.
	/// </summary>
	bool m_bIsLerpingHorizontally;
	bool m_bDidResetSnapPosition;

	ScrollRect m_scrollRect;
	RectTransform m_rtScrollRectContent;
	List<Vector2> m_lv2SnapPos;
	Vector2 m_v2LerpTargetPos;
	Vector2 m_v2RectContentPrevPos;
	int m_iCurrPage;
	float m_fScrollSensitivity;

	float m_fSwipeSpeedSensitivity;
	float	m_fStartTime;

	public delegate void UpdateScrollSnapDelegate();
	
	public static event UpdateScrollSnapDelegate updateScrollSnap;
	
	const string KEY_PREV_SELECTION = "PrevSelection";
	public int PrevPage{
		get;
		set;
	}
	public int CurrentPage
	{
		get{ return m_iCurrPage; }
		set{ m_iCurrPage = value; }
	}
	
	void Awake ()
	{
		CurrentPage = 0;
		PrevPage = 0;
		m_lv2SnapPos = new List<Vector2>();
		m_scrollRect = GetComponent<ScrollRect>();
		m_rtScrollRectContent = m_scrollRect.content;
		m_scrollRect.inertia = false;

		m_bIsLerpingHorizontally = false;
		m_bDidResetSnapPosition = false;
		m_iCurrPage = 0;
		// Pointer travel speed, in pixels per second, that counts as a swipe on its own.
		m_fSwipeSpeedSensitivity = 500f;

		m_v2RectContentPrevPos = Vector2.zero;
	}	

	/// <summary>
	/// We do not need this script running on every scene start up, 
	/// just that certain case, hence the toggle on and off mechanism. 
	/// </summary>
	void OnEnable()
	{	
		// Before snap positions exist this only shows item 0; afterwards it also eases the content
		// back to page 0.
		SnapToTarget ( 0 );
	}

	public void OnBeginDrag ( PointerEventData p_data )
	{
		m_v2RectContentPrevPos = p_data.position;
		m_fStartTime = Time.time;
	}	

	public void OnDrag ( PointerEventData p_data )
	{
		m_bIsLerpingHorizontally = false;
	}
	public void OnEndDrag ( PointerEventData p_data ) 
	{
		if ( m_scrollRect.horizontal )
		{
			// Positive when the pointer moved left, which advances a page: moving from x 400 to
			// 250 in 0.2 s gives distance 150 and speed 750.
			float distance = m_v2RectContentPrevPos.x - p_data.position.x;
			float time = Time.time - m_fStartTime;
			float speed = time != 0 ? distance / time : 0;

			PrevPage = CurrentPage;

			// m_fScrollSensitivity keeps its default of 0, so any nonzero travel moves exactly one
			// page.
			if ( distance > m_fScrollSensitivity || speed > m_fSwipeSpeedSensitivity )
			{
				m_iCurrPage ++;
			}	
			else if ( distance < -m_fScrollSensitivity || speed < -m_fSwipeSpeedSensitivity )
			{
				m_iCurrPage --;
			}
			
			m_iCurrPage = Mathf.Clamp( m_iCurrPage , 0 , m_lv2SnapPos.Count - 1 );
			
			// The target is itself a snap position, so the search returns it and, through
			// UpdatePage, notifies PantyItemManager.
			m_v2LerpTargetPos = FindClosestFrom( m_lv2SnapPos[ m_iCurrPage ] , true );
			m_bIsLerpingHorizontally = true;
		}
	}	
	
	void Update ()
	{
		if ( gameObject.activeInHierarchy )
		{
			// performing one time check 
			if ( !m_bDidResetSnapPosition )
			{
				// With no content children the list stays empty and the index on the next line
				// throws.
				SetupSnapPositions ();
				m_v2LerpTargetPos = m_lv2SnapPos[ CurrentPage ];
				m_bDidResetSnapPosition = true;
				m_bIsLerpingHorizontally = true;
			}
		}
		
		if ( m_bIsLerpingHorizontally )
		{
			// Each frame covers 10×deltaTime of the remaining gap, an ease-out that never fully
			// arrives, so the 1.3 threshold ends it.
			m_rtScrollRectContent.anchoredPosition = Vector2.Lerp( m_rtScrollRectContent.anchoredPosition , m_v2LerpTargetPos , 10f * Time.deltaTime );

			if ( Vector2.Distance(m_rtScrollRectContent.anchoredPosition , m_v2LerpTargetPos) < 1.3f )
			{
				m_v2RectContentPrevPos = m_rtScrollRectContent.anchoredPosition;
				m_bIsLerpingHorizontally = false;
			}
		}
	}	

	void SetupSnapPositions ()
	{
		float _yPos = m_rtScrollRectContent.anchoredPosition.y;

		for ( int i = 0 ; i < m_rtScrollRectContent.childCount ; ++i )
		{
			Vector2 _v2SnapPos = m_rtScrollRectContent.anchoredPosition;
			// Each page sits one child width plus 5% further left: with 200-wide children, pages
			// are at x0, x0-210 and x0-420.
			_v2SnapPos.x -= m_rtScrollRectContent.GetChild( i ).GetComponent<RectTransform> ().sizeDelta.x * 1.05f * i;
			_v2SnapPos.y = _yPos;

			m_lv2SnapPos.Add( _v2SnapPos );
		}

	}

	Vector2 FindClosestFrom ( Vector2 p_v2ScrollRectContentPos , bool p_bWillUpdatePage = false )
	{
		Vector2 _v2ClosestPos = Vector2.zero;
		float _fClosestDist = float.PositiveInfinity;

		int _iCounter = 0;

		int _iClosestPos = 0;

		foreach ( Vector2 _v2SnapPos in m_lv2SnapPos )
		{
			float _fDist = Vector2.Distance( p_v2ScrollRectContentPos , _v2SnapPos );

			if ( _fDist < _fClosestDist )
			{
				_fClosestDist = _fDist;
				_v2ClosestPos = _v2SnapPos;

				_iClosestPos = _iCounter;
			}

			_iCounter ++;
		}

		if ( p_bWillUpdatePage )
			UpdatePage( _iClosestPos );
		
		return _v2ClosestPos;
	}

	void UpdatePage ( int p_iNewPage )
	{
		m_iCurrPage = p_iNewPage;
		// Clamps the page to 0..childCount-1; with no children, the second check leaves the page
		// at 0.
		if(m_iCurrPage >= m_rtScrollRectContent.childCount-1)
		{
			m_iCurrPage = m_rtScrollRectContent.childCount-1;
		}
		if(m_iCurrPage <= 0 )
		{
			m_iCurrPage = 0;
		}
		GetComponent<PantyItemManager>().ShowPantyItem(m_iCurrPage);
	}
	public void SnapToTarget ( int p_iPage ) 
	{
		if ( m_bDidResetSnapPosition )
		{
			UpdatePage( p_iPage );
			m_v2LerpTargetPos = FindClosestFrom( m_lv2SnapPos[ m_iCurrPage ] , true );
			m_bIsLerpingHorizontally = true;
		}
		else 
		{
			GetComponent<PantyItemManager>().ShowPantyItem(p_iPage);		
		}
	}	
}
