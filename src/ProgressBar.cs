/*
 * Draws an immediate-mode GUI progress bar that survives scene loads. FixedUpdate eases value
 * toward nextValue. While bShow is set, OnGUI stretches the foreground to value times
 * fullForegroundWidth at the offset, then draws the background at its texture size. SetValue jumps
 * to a value, while SetNextValue animates toward it.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public Texture	BackgroundTexture;
	public Texture	ForegroundTexture;
	public float	x = 0;
	public float	y = 0;

	public float	offsetX = 0;
	public float	offsetY = 0;
	public float	fullForegroundWidth = 0;
	public float	fullForegroundHeight = 0;

	public float	value = 0f;
	public float	nextValue = 0f;

	public bool		bShow;

	private void Awake()
	{
		DontDestroyOnLoad( gameObject );
	}

	private void FixedUpdate()
	{
		value = UpdateValue( value, nextValue );
	}

	private void OnGUI()
	{
		if( bShow == false )
		{
			return;
		}

		Rect rectFore = new Rect( x + offsetX, y + offsetY, value * fullForegroundWidth, fullForegroundHeight );
		GUI.DrawTexture( rectFore, ForegroundTexture, ScaleMode.StretchToFill );

		Rect rectBack = new Rect( x, y, BackgroundTexture.width, BackgroundTexture.height );
		// Drawn after the foreground, so the background appears on top of it.
		GUI.DrawTexture( rectBack, BackgroundTexture );
	}

	/// <summary>
	/// Moves cur 0.01 toward next per physics step without overshooting: going from 0.5 toward 0.53
	/// gives 0.51, 0.52, then 0.53.
	/// </summary>
	float UpdateValue( float cur, float next )
	{
		if( cur < next )
		{
			cur += 0.01f;
			if( cur > next )
			{
				cur = next;
			}
		}
		else
		{
			cur -= 0.01f;
			if( cur < next )
			{
				cur = next;
			}
		}

		return cur;
	}

	public void SetValue( float f )
	{
		value = f;
		nextValue = f;
	}

	public void SetNextValue( float f )
	{
		nextValue = f;
	}

	public void Show()
	{
		bShow = true;
	}

	public void Hide()
	{
		bShow = false;
	}
}
