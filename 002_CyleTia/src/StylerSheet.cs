/*
 * Attaches Castle UI stylers to windows for the menu button, play controls, titles, options rows,
 * social buttons and labels. Each method builds one or more styler objects, fills in alignment,
 * relative offsets or sizes, and binds them by setting Target, plus Source where a styler reads
 * another window's geometry. A few methods keep a static template anchor that is built on the
 * first call and then used to construct a new anchor for every window. Most methods only bind
 * their stylers; applyCommentArrowStyler, applyPlayCommentArrowStyler and
 * applyMultipleChoiceLabelStyler also call apply() on some of theirs straight away.
 */
using UnityEngine;

using Castle;
using Castle.Utilities;
using Castle.Units;
using static Castle.Defines;

/// <summary>
/// Holds no instance state: every member is static, and the cached templates live as long as the
/// program does.
/// </summary>
public class StylerSheet
{
	// statics

	protected static cuiStylerAnchor mainMenuStyler = null;
	/// <summary>
	/// The template is built from the first window only: its Offset takes that window's parent
	/// Pos.y as the x value, and every later call reuses that number even when another window has a
	/// different parent.
	/// </summary>
	public static void applyMainMenuStyler(cuiWindow window)
	{
		if(mainMenuStyler == null)
		{
			mainMenuStyler = new cuiStylerAnchor();
			mainMenuStyler.Horizontal = AlignmentHorizontal.RIGHT;
			mainMenuStyler.Vertical = AlignmentVertical.TOP;
			mainMenuStyler.Offset = new Vector2i(window.Parent.Pos.y, 0);
		}

		cuiStylerAnchor anchor = new cuiStylerAnchor(mainMenuStyler);
		anchor.Target = window;

		// Every call adds a fresh screen-relative sizer with the 0.08 by 0.08 WIDTHHEIGHT size
		// shared by most play controls.
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
		sizer.Target = window;
	}

	protected static cuiStylerAnchor playPauseStyler;
	/// <summary>
	/// Built on the first call; each play/pause window then gets a new anchor constructed from this
	/// right-top template with relative offset 0.1, 0.1.
	/// </summary>
	public static void applyPlayPauseStyler(cuiWindow window)
	{
		if(playPauseStyler == null)
		{
			playPauseStyler = new cuiStylerAnchor();
			playPauseStyler.Horizontal = AlignmentHorizontal.RIGHT;
			playPauseStyler.Vertical = AlignmentVertical.TOP;
			playPauseStyler.RelativeOffset = new Vector2f(0.1,0.1);
		}

		cuiStylerAnchor anchor = new cuiStylerAnchor(playPauseStyler);
		anchor.Target = window;

		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
		sizer.Target = window;
	}

	/// <summary>
	/// Without a source the label anchors to the right-top at relative x 1.1, one unit past the
	/// play/pause offset of 0.1; with a source it anchors to that window instead, aligned left with
	/// x offset -1.1.
	/// </summary>
	public static void applyPlayToggleLabelStyler(cuiWindow window,cuiWindow source = null)
	{
		if(source == null)
		{
			cuiStylerAnchor anchor = new cuiStylerAnchor();
			anchor.Horizontal = AlignmentHorizontal.RIGHT;
			anchor.Vertical = AlignmentVertical.TOP;
			anchor.RelativeOffset = new Vector2f(1.1f,0.1);
			anchor.Target = window;

			cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
			sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
			sizer.Target = window;
		}
		else
		{
			cuiStylerAnchorTo anchor = new cuiStylerAnchorTo();
			anchor.Horizontal = AlignmentHorizontal.LEFT;
			anchor.Vertical = AlignmentVertical.TOP;
			anchor.RelativeOffset = new Vector2f(-1.1f,0);
			anchor.Target = window;
			anchor.Source = source;
			
			cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
			sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
			sizer.Target = window;
		}
	}

	// play page specific UIObjects are defined in the widget's scripts, but it is still desirable to have these as general objects
	protected static cuiStylerAnchor playResetStyler;
	/// <summary>
	/// Same pattern as applyPlayPauseStyler, with the template's x offset at 2.3; with the toggle
	/// label at 1.1, the play stylers use x offsets 0.1, 1.1 and 2.3.
	/// </summary>
	public static void applyPlayResetStyle(cuiWindow window)
	{
		if(playResetStyler == null)
		{
			playResetStyler = new cuiStylerAnchor();
			playResetStyler.Horizontal = AlignmentHorizontal.RIGHT;
			playResetStyler.Vertical = AlignmentVertical.TOP;
			playResetStyler.RelativeOffset = new Vector2f(2.3,0.1);
		}
		
		cuiStylerAnchor anchor = new cuiStylerAnchor(playResetStyler);
		anchor.Target = window;
		
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
		sizer.Target = window;
	}

	public static void applyPlayAddParticleStyle(cuiWindow window)
	{
		// if it has clip bounds calculated the sizer will wipe them out, so ignore this call
		// Castle's windows have no clip- or display-bounds coordinates, so the sizer always applies
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
		sizer.Target = window;
	}

	public static void applyTimeSliderButtonStyle(cuiWindow window)
	{
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.08f,0.08f));
		sizer.Target = window;
	}

	/// <summary>
	/// Unlike the slider button, the bar's size is set with the HEIGHT option rather than
	/// WIDTHHEIGHT.
	/// </summary>
	public static void applyTimeSliderBarStyle(cuiWindow window)
	{
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0.5992293f,0.028f));
		sizer.Target = window;
	}

	protected static cuiStylerAnchor optionsRowStyler;
	public static void applyOptionsRowStyle(cuiWindow window, float horizontalOffset = 1)
	{
		// The template is built once; each copy takes this call's horizontalOffset.
		if(optionsRowStyler == null)
		{
			optionsRowStyler = new cuiStylerAnchor();
			optionsRowStyler.Horizontal = AlignmentHorizontal.RIGHT;
			optionsRowStyler.Vertical = AlignmentVertical.MIDDLE;
			optionsRowStyler.RelativeOffset = new Vector2f(horizontalOffset,0);
		}

		cuiStylerAnchor anchor = new cuiStylerAnchor(optionsRowStyler);
		anchor.RelativeOffset = new Vector2f(horizontalOffset,0);
		anchor.Target = window;
	}

	protected static cuiStylerAnchor optionsContainerStyler;
	/// <summary>
	/// This template alone is also given a Target, the first window passed in; later calls still
	/// build a new anchor from it and point that at their own window.
	/// </summary>
	public static void applyOptionsContainerStyle(cuiWindow window)
	{
		if(optionsContainerStyler == null)
		{
			optionsContainerStyler = new cuiStylerAnchor();
			optionsContainerStyler.Horizontal = AlignmentHorizontal.CENTER;
			optionsContainerStyler.Vertical = AlignmentVertical.MIDDLE;
			optionsContainerStyler.RelativeOffset = new Vector2f(0.3f,0f);
			optionsContainerStyler.Target = window;
		}

		cuiStylerAnchor anchor = new cuiStylerAnchor(optionsContainerStyler);
		anchor.Target = window;
	}

	/// <summary>
	/// Pips get 0.1 on both axes, between the 0.08 play controls and the 0.11 default square.
	/// </summary>
	public static void applyOptionsPipStyle(cuiWindow window)
	{
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.1,0.1));
		sizer.Target = window;
	}

	/// <summary>
	/// The square size comes from applySquareScreenRelative; the anchor sets only horizontal
	/// alignment, so vertical alignment and offset stay at whatever a new cuiStylerAnchor starts
	/// with.
	/// </summary>
	public static void applyAtomStyler(cuiWindow window, float size,AlignmentHorizontal horAlign)
	{
		applySquareScreenRelative(window,size);

		cuiStylerAnchor styler = new cuiStylerAnchor();
		styler.Horizontal = horAlign;
		styler.Target = window;
	}

	/// <summary>
	/// Same as applyAtomStyler plus a fixed relative x offset of -0.25.
	/// </summary>
	public static void applyMuteStyler(cuiWindow window,float size,AlignmentHorizontal horAlign, float horizontalOffset = 1)
	{
		applySquareScreenRelative(window,size);

		cuiStylerAnchor styler = new cuiStylerAnchor();
		styler.Horizontal = horAlign;
		styler.Target = window;
		styler.RelativeOffset = new Vector2f(-0.25f,0);
	}

	/// <summary>
	/// The default square is 0.11 on both axes.
	/// </summary>
	public static void applySquareScreenRelative(cuiWindow window)
	{
		applySquareScreenRelative(window,0.11f);
	}

	public static void applySquareScreenRelative(cuiWindow window,float size)
	{
		cuiStylerScreenRelative wSizer = new cuiStylerScreenRelative();
		wSizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(size,size));
		wSizer.Target = window;
	}

	/// <summary>
	/// Sized relative to window.Parent, read when this runs, rather than to the screen. The web,
	/// Facebook and Twitter buttons share this size and right-bottom anchor and differ only in x
	/// offset, 2.3, 1.2 and 0.1, each 1.1 apart.
	/// </summary>
	public static void applyWebButtonSize(cuiWindow window)
	{
		cuiStylerRelativeTo sizer = new cuiStylerRelativeTo();
		sizer.setSize(cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.1,0.1));
		sizer.Source = window.Parent;
		sizer.Target = window;

		cuiStylerAnchor anchor = new cuiStylerAnchor();
		anchor.Horizontal = AlignmentHorizontal.RIGHT;
		anchor.Vertical = AlignmentVertical.BOTTOM;
		anchor.RelativeOffset = new Vector2f(2.3,-0.5);
		anchor.Target = window;
	}

	public static void applyTwitterPos(cuiWindow window)
	{
		cuiStylerRelativeTo sizer = new cuiStylerRelativeTo();
		sizer.setSize(cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.1,0.1));
		sizer.Source = window.Parent;
		sizer.Target = window;
		
		cuiStylerAnchor anchor = new cuiStylerAnchor();
		anchor.Horizontal = AlignmentHorizontal.RIGHT;
		anchor.Vertical = AlignmentVertical.BOTTOM;
		anchor.RelativeOffset = new Vector2f(0.1,-0.5);
		anchor.Target = window;
	}

	public static void applyFacebookPos(cuiWindow window)
	{
		cuiStylerRelativeTo sizer = new cuiStylerRelativeTo();
		sizer.setSize(cuiStylerRelativeTo.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.1,0.1));
		sizer.Source = window.Parent;
		sizer.Target = window;

		cuiStylerAnchor anchor = new cuiStylerAnchor();
		anchor.Horizontal = AlignmentHorizontal.RIGHT;
		anchor.Vertical = AlignmentVertical.BOTTOM;
		anchor.RelativeOffset = new Vector2f(1.2,-0.5);
		anchor.Target = window;
	}

	/// <summary>
	/// Positions target from source through setPos with HEIGHT and 0, 1, then adds an Offset of 1%
	/// of the viewport's vertical resolution at call time; a 1080-pixel viewport gives 10.8 before
	/// it reaches Vector2i. The offset is computed once here and stored.
	/// </summary>
	public static void applyExploreLabelPaddingStyler(cuiWindow target,cuiWindow source)
	{
		cuiStylerRelativeTo padding = new cuiStylerRelativeTo();
		padding.setPos(cuiStylerRelativeTo.RelativeOptions.HEIGHT,new Vector2f(0f,1f));
		padding.Offset = new Vector2i(0f,cuiWindowManager_Unity.get().getViewport().Resolution.y * 0.01f);
		padding.Target = target;
		padding.Source = source;
	}

	/// <summary>
	/// The jump, IS3D and option title stylers set the identical size 0.35, 0.111111 and position
	/// 0, 0.0125 with the HEIGHT option, so a change meant for all three titles has to be made in
	/// each method.
	/// </summary>
	public static void applyJumpTitleStyler(cuiWindow titleArea)
	{
		cuiStylerScreenRelative wSizer = new cuiStylerScreenRelative();
		wSizer.setSize(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0.35f,0.111111f));
		wSizer.setPos(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0,0.0125f));
		wSizer.Target = titleArea;
	}

	public static void applyIS3DTitleStyler(cuiWindow titleArea)
	{
		cuiStylerScreenRelative wSizer = new cuiStylerScreenRelative();
		wSizer.setSize(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0.35f,0.111111f));
		wSizer.setPos(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0,0.0125f));
		wSizer.Target = titleArea;
	}

	public static void applyOptionTitleStyler(cuiWindow titleArea)
	{
		cuiStylerScreenRelative wSizer = new cuiStylerScreenRelative();
		wSizer.setSize(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0.35f,0.111111f));
		wSizer.setPos(cuiStylerScreenRelative.RelativeOptions.HEIGHT,new Vector2f(0,0.0125f));
		wSizer.Target = titleArea;
	}

	// is3d specific stylers
	public static void applyIS3DStyler(cuiWindow window)
	{
		// Right-top counterpart of applyExitStyler, which uses the same 0.111111 size and 0.1, 0.1
		// offset from the left.
		cuiStylerAnchor anchor = new cuiStylerAnchor();
		anchor.Horizontal = AlignmentHorizontal.RIGHT;
		anchor.Vertical = AlignmentVertical.TOP;
		anchor.RelativeOffset = new Vector2f(0.1,0.1);
		anchor.Target = window;

		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.111111f,0.111111f));
		sizer.Target = window;
	}

	public static void applyExitStyler(cuiWindow window)
	{
		cuiStylerAnchor anchor = new cuiStylerAnchor();
		anchor.Horizontal = AlignmentHorizontal.LEFT;
		anchor.Vertical = AlignmentVertical.TOP;
		anchor.RelativeOffset = new Vector2f(0.1,0.1);
		anchor.Target = window;
		
		cuiStylerScreenRelative sizer = new cuiStylerScreenRelative();
		sizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.111111f,0.111111f));
		sizer.Target = window;
	}

	/// <summary>
	/// The font sizer targets the title, and the background is sized from the title (Source
	/// titleArea) with HEIGHT and 0.7, 1.42.
	/// </summary>
	public static void applyJumpSectionTitleStyler(cuiWindow titleArea,cuiWindow background)
	{
		cuiStylerSimpleTextSize fontSizer = new cuiStylerSimpleTextSize();
		fontSizer.RelativeRange = new Vector2f(0f,4f);
		fontSizer.Target = titleArea;

		cuiStylerRelativeTo sizer = new cuiStylerRelativeTo();
		sizer.setSize(cuiStylerRelativeTo.RelativeOptions.HEIGHT,new Vector2f(0.7f,1.42f));
		sizer.Target = background;
		sizer.Source = titleArea;
	}

	/// <summary>
	/// Anchors are made only when anchorSource is given; the text sizer and the background sizer
	/// are bound in every case, the background taking its height from the label with 1.02, 1.05.
	/// </summary>
	public static void applyCommentArrowStyler(cuiWindow label,cuiWindow background, cuiWindow anchorSource = null
	                                           ,AlignmentHorizontal horz = AlignmentHorizontal.CENTER
	                                           ,AlignmentVertical vert = AlignmentVertical.MIDDLE)
	{

	// align to source

	if(anchorSource != null)
	{
		cuiStylerAnchorTo anchorLabel = new cuiStylerAnchorTo();
		anchorLabel.Horizontal = horz;
		anchorLabel.Vertical = vert;
		// For RIGHT and LEFT the label's x offset is -1.08; CENTER keeps the offset the new anchor
		// starts with.
		if(horz == AlignmentHorizontal.RIGHT)
		{
			anchorLabel.RelativeOffset = new Vector2f(-1.08f,0f);
		}
		else if(horz == AlignmentHorizontal.LEFT)
		{
			anchorLabel.RelativeOffset = new Vector2f(-1.08f,0f);
		}
		anchorLabel.Target = label;
		anchorLabel.Source = anchorSource;

		// The background anchor is constructed from the label's anchor and then gets its own
		// target and source; with CENTER no offset is set afterwards, so it keeps whatever that
		// construction gives it.
		cuiStylerAnchorTo anchorBackground = new cuiStylerAnchorTo(anchorLabel);
		if(horz == AlignmentHorizontal.RIGHT)
		{
			// RIGHT places the background at -1.05 against the label's -1.08, while LEFT uses
			// -1.08 for both.
			anchorBackground.RelativeOffset = new Vector2f(-1.05f,0f);
		}
		else if(horz == AlignmentHorizontal.LEFT)
		{
			anchorBackground.RelativeOffset = new Vector2f(-1.08f,0f);
		}
		anchorBackground.Target = background;
		anchorBackground.Source = anchorSource;

		// Both anchors are applied here, the label before the background; the sizers below are
		// only bound, not applied.
		anchorLabel.apply();
		anchorBackground.apply();
	}

	//fontsize
	cuiStylerSimpleTextSize simpleFontSizer = new cuiStylerSimpleTextSize();
	simpleFontSizer.RelativeRange = new Vector2f(0f,4f);
	simpleFontSizer.Target = label;
	simpleFontSizer.Source = label;

	//background sizer
	cuiStylerRelativeTo backgroundSizer = new cuiStylerRelativeTo();
	backgroundSizer.setSize(cuiStylerRelativeTo.RelativeOptions.HEIGHT,new Vector2f(1.02,1.05));
	backgroundSizer.Target = background;
	backgroundSizer.Source = label;
}

/// <summary>
/// The text size is read from the label but the sizer targets the label's parent, and it is applied
/// immediately.
/// </summary>
public static void applyPlayCommentArrowStyler(cuiWindow label)
{
	//fontsize
	cuiStylerSimpleTextSize fontSizer = new cuiStylerSimpleTextSize();
	fontSizer.RelativeRange = new Vector2f(0f,4f);
	fontSizer.RelativeOffset = new Vector2f(0f,0f);
	fontSizer.Source = label;
	fontSizer.Target = label.Parent;
	fontSizer.apply();
}


/// <summary>
/// The label's text sizer is only bound here, while the anchor below is applied at once with x
/// offset -1.01 from the source's right-middle.
/// </summary>
public static void applyMultipleChoiceLabelStyler(cuiWindow label,cuiWindow anchorSource = null)
{
	//fontsize
	cuiStylerSimpleTextSize simpleFontSizer = new cuiStylerSimpleTextSize();
	simpleFontSizer.RelativeRange = new Vector2f(0f,4f);
	simpleFontSizer.Target = label;
	simpleFontSizer.Source = label;

	// The anchor is only used when a source is given, and is bound to that source.
	if(anchorSource != null)
	{
		cuiStylerAnchorTo anchor = new cuiStylerAnchorTo();
		anchor.Horizontal = AlignmentHorizontal.RIGHT;
		anchor.Vertical = AlignmentVertical.MIDDLE;
		anchor.RelativeOffset = new Vector2f(-1.01f,0f);
		anchor.Target = label;
		anchor.Source = anchorSource;
		anchor.apply();
	}
	

}

/// <summary>
/// The target gets a fixed screen-relative square of 0.13 and is positioned from source through
/// setPos with HEIGHT and 0, 1.01; neither styler is applied here.
/// </summary>
public static void applyMultipleChoiceStyler(cuiWindow target,cuiWindow source)
{
	cuiStylerScreenRelative wSizer = new cuiStylerScreenRelative();
	wSizer.setSize(cuiStylerScreenRelative.RelativeOptions.WIDTHHEIGHT,new Vector2f(0.13f,0.13f));
	wSizer.Target = target;

	cuiStylerRelativeTo anchor = new cuiStylerRelativeTo();
	anchor.setPos(cuiStylerRelativeTo.RelativeOptions.HEIGHT,new Vector2f(0f,1.01f));
	anchor.Target = target;
	anchor.Source = source;
}
}
