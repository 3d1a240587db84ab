/*
 * Maps requests from a scan-row display onto a window of scan indexes, held as an inclusive first
 * and last index, with Module1.selectedScanIndex as the number of rows. Selecting by ratio,
 * stepping, scrolling and zoom each work out a new window and pass it to the two-index
 * mGetSRPImageBMP overload. The rectangle overload instead draws a dotted selection box onto a
 * copy of the current image. The constructor calls mResetSRP, which sets the -1 "no window"
 * sentinels that the other methods test.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;


public partial class SRP
{
	[MarshalAs(UnmanagedType.U1)]
	private bool m_isLaserActive;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bShowGradedSRP;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bShowScanImage;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bExtBmpToThresh;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bShowDigitizedWidths;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bExtDigitizedBwToThresh;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bShowA2DScale;

	[MarshalAs(UnmanagedType.U1)]
	private bool m_bShowReflectScale;

	private int m_MonGradeSets;

	private int[] m_pFirstGradeSet;

	private int m_loc_code_top;

	/// <summary>
	/// Upper limit on how many rows mScrollSRPImageBMP keeps in its window.
	/// </summary>
	private int m_dflt_srp_rows_disp;

	private int m_annotate_cnt_thresh;

	/// <summary>
	/// Inclusive window bounds. Both are -1 after mResetSRP, and mSelSRPImageBMP then takes its
	/// ratios over the whole scan range.
	/// </summary>
	private int m_first_srp_indx_disp;

	private int m_last_srp_indx_disp;

	/// <summary>
	/// Lowest and highest y seen by mTrkTruChkDispScanLn since the last call with pos_indx 0.
	/// </summary>
	private int m_truChkCtrl_first_disp_scan_pos;

	private int m_truChkCtrl_last_disp_scan_pos;

	private unsafe byte** m_pDataArray;

	private double m_truChkCtrl_scale;

	private float m_trace_x_scale;

	private int m_img_x_ofs;

	private unsafe element_xref* m_pXrefElementData;

	/// <summary>
	/// Last selection passed to the rectangle overload, in target-size coordinates; mResetZoom
	/// zeroes its size.
	/// </summary>
	private RectangleF m_PrvRubberBandSelectRect;

	private Font m_pPrintFont;

	private Bitmap m_pSrpImageBmp;

	/// <summary>
	/// Annotated copy of m_pSrpImageBmp, disposed and rebuilt on each rectangle call.
	/// </summary>
	private Bitmap m_pTmpSrpImageBmp;

	public SRP()
	{
		m_bShowGradedSRP = true;
		m_bShowScanImage = true;
		m_bExtBmpToThresh = false;
		m_bShowDigitizedWidths = true;
		m_bExtDigitizedBwToThresh = false;
		m_bShowA2DScale = false;
		m_bShowReflectScale = true;
		m_dflt_srp_rows_disp = 2;
		m_annotate_cnt_thresh = 7;
		m_MonGradeSets = 10;
		m_pFirstGradeSet = null;
		m_pSrpImageBmp = null;
		m_pTmpSrpImageBmp = null;
		m_trace_x_scale = 1.0f;
		mResetSRP();
	}

	public Bitmap mSelSRPImageBMP(double beg_pos_ratio, double req_ht_ratio)
	{
		int i;
		int num;
		int num2 = m_first_srp_indx_disp;
		if (num2 == -1 && m_last_srp_indx_disp == -1)
		{
			// With no window, the ratios apply to the full scan count.
			double num3 = Module1.selectedScanIndex;
			i = (int)(num3 * beg_pos_ratio);
			num = (int)(num3 * req_ht_ratio) + i;
		}
		else
		{
			// Row count of the window, last - first + 1. Example: first 10, last 19 gives 10 rows;
			// beg 0.2 and height 0.5 give i = 12 and num = 17.
			double num4 = m_last_srp_indx_disp + (1 - m_first_srp_indx_disp);
			i = (int)(num4 * beg_pos_ratio) + m_first_srp_indx_disp;
			num = (int)(num4 * req_ht_ratio) + i;
		}
		// These clamps keep both ends within 0..selectedScanIndex, and the checks run in order.
		if (num > (int)Module1.selectedScanIndex)
		{
			num = (int)Module1.selectedScanIndex;
		}
		if (i > (int)Module1.selectedScanIndex)
		{
			i = num - 1;
		}
		if ((double)i < 0.0)
		{
			i = 0;
		}
		if ((double)num < 0.0)
		{
			num = i + 1;
		}
		return mGetSRPImageBMP(i, num);
	}

	public Bitmap mGetSRPImageBMP(RectangleF scrn_rect, SizeF tgt_sz)
	{
		// Works only when first equals last, and this includes the reset state where both are -1.
		if (m_first_srp_indx_disp != m_last_srp_indx_disp)
		{
			return null;
		}
		if (m_pTmpSrpImageBmp != null)
		{
			m_pTmpSrpImageBmp.Dispose();
			m_pTmpSrpImageBmp = null;
		}
		if (m_pSrpImageBmp != null && !tgt_sz.IsEmpty)
		{
			if (scrn_rect.Width != 0f && scrn_rect.Height != 0f)
			{
				double width = (double)m_pSrpImageBmp.Width;
				SizeF sizeF = tgt_sz;
				// Ratio from target size to bitmap pixels. Example: an 800-pixel bitmap shown at
				// 400 gives 2, so a selection X of 50 is drawn at 100.
				float num = (float)(width / (double)sizeF.Width);
				double height = (double)m_pSrpImageBmp.Height;
				sizeF = tgt_sz;
				float num2 = (float)(height / (double)sizeF.Height);
				Bitmap image = new Bitmap(m_pSrpImageBmp);
				m_pTmpSrpImageBmp = image;
				Graphics graphics = Graphics.FromImage(image);
				Pen pen = new Pen(Color.SaddleBrown, 4f);
				pen.DashStyle = DashStyle.Dot;
				scrn_rect.X = (float)((double)scrn_rect.X * (double)num);
				scrn_rect.Y = (float)((double)scrn_rect.Y * (double)num2);
				scrn_rect.Width = (float)((double)scrn_rect.Width * (double)num);
				scrn_rect.Height = (float)((double)scrn_rect.Height * (double)num2);
				graphics.DrawRectangle(pen, scrn_rect.X, scrn_rect.Y, scrn_rect.Width, scrn_rect.Height);
			}
			else
			{
				// A zero-size rectangle returns the plain image and does not record the selection.
				Bitmap result;
				if (m_pSrpImageBmp != null)
				{
					result = m_pSrpImageBmp;
				}
				else
				{
					result = null;
				}
				return result;
			}
		}
		m_PrvRubberBandSelectRect = scrn_rect;
		Bitmap result2;
		if (m_pTmpSrpImageBmp != null)
		{
			result2 = m_pTmpSrpImageBmp;
		}
		else
		{
			result2 = m_pSrpImageBmp;
		}
		return result2;
	}

	public Bitmap mGetSRPImageBMP(int advance_incr)
	{
		int num = m_first_srp_indx_disp + advance_incr;
		int num2 = m_last_srp_indx_disp + advance_incr;
		// The shifted window must stay inside 0..selectedScanIndex-1; otherwise the result is null
		// and the window is unchanged.
		if (num >= 0 && num2 < (int)Module1.selectedScanIndex && num != -1 && num2 != -1)
		{
			return mGetSRPImageBMP(num, num2);
		}
		return null;
	}

	public Bitmap mScrollSRPImageBMP(double rel_new_v_pos)
	{
		int num = m_first_srp_indx_disp;
		int num2 = m_last_srp_indx_disp;
		// Current row count, capped at m_dflt_srp_rows_disp. With both bounds at -1 it comes to 1.
		int num3 = num2 - num + 1;
		if (num3 == 0)
		{
			num3 = m_dflt_srp_rows_disp;
		}
		int dflt_srp_rows_disp = m_dflt_srp_rows_disp;
		if (num3 > dflt_srp_rows_disp)
		{
			num3 = dflt_srp_rows_disp;
		}
		// Centres the window on the ratio. Example: 100 rows, ratio 0.5 and 2 rows give a window
		// of 49..50.
		int num4 = (int)(Module1.selectedScanIndex * rel_new_v_pos) - (int)((double)num3 * 0.5);
		if (num4 < 0)
		{
			num4 = 0;
		}
		int num5 = num4 + num3 - 1;
		Bitmap result;
		if (num4 != num || num5 != num2)
		{
			if (mGetSRPImageBMP(num4, num5) != null)
			{
				result = m_pSrpImageBmp;
				return result;
			}
		}
		result = null;
		return result;
	}

	public int mGetDfltRowCntDisp()
	{
		return m_dflt_srp_rows_disp;
	}

	public int mGetScrollBarBtnPos(int scroll_bar_min, int scroll_bar_max)
	{
		int num = scroll_bar_max - scroll_bar_min;
		double num2 = 0.0;
		if (Module1.selectedScanIndex != 0u)
		{
			int first_srp_indx_disp = m_first_srp_indx_disp;
			// Window midpoint over the row count, using integer halving. Example: window 40..50 in
			// 100 rows gives 0.45, which maps to 90 on a 0..200 bar.
			num2 = (double)((m_last_srp_indx_disp - first_srp_indx_disp) / 2 + first_srp_indx_disp) / (double)Module1.selectedScanIndex;
		}
		double num3 = (double)scroll_bar_min;
		num2 = Module1.ceil(num2 * (double)num + num3);
		if ((int)num2 > scroll_bar_max)
		{
			num2 = (double)scroll_bar_max;
		}
		if ((int)num2 < scroll_bar_min)
		{
			num2 = num3;
		}
		return (int)num2;
	}

	public void mTrkTruChkDispScanLn(int pos_indx, int y_pos, int image_ht, int control_ht)
	{
		if (control_ht <= 0)
		{
			control_ht = 1;
		}
		if (image_ht <= 0)
		{
			image_ht = 1;
		}
		// Index 0 starts a new pass, so the extremes reset before any comparison.
		if (pos_indx == 0)
		{
			m_truChkCtrl_first_disp_scan_pos = int.MaxValue;
			m_truChkCtrl_last_disp_scan_pos = -2147483647;
		}
		if (y_pos < m_truChkCtrl_first_disp_scan_pos)
		{
			m_truChkCtrl_scale = (double)image_ht / (double)control_ht;
			m_truChkCtrl_first_disp_scan_pos = y_pos;
			// Returning here means the y that sets a new minimum never also updates the maximum.
			return;
		}
		if (y_pos > m_truChkCtrl_last_disp_scan_pos)
		{
			m_truChkCtrl_last_disp_scan_pos = y_pos;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool mResetZoom()
	{
		bool result = false;
		// RectangleF.IsEmpty is true when the width or height is not positive, so zeroing both
		// makes later calls return false.
		if (!m_PrvRubberBandSelectRect.IsEmpty)
		{
			m_PrvRubberBandSelectRect.Height = 0f;
			m_PrvRubberBandSelectRect.Width = 0f;
			m_trace_x_scale = 1f;
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool mIsSrpAvail()
	{
		bool result = false;
		// The unsigned row count means any nonzero value counts as available.
		if (Module1.selectedScanIndex > 0U)
		{
			result = true;
		}
		return result;
	}

	public unsafe void mResetSRP()
	{
		if (m_pFirstGradeSet != null)
		{
			m_pFirstGradeSet = null;
		}
		// The cross-reference data is released through Module1 before the pointer is cleared.
		element_xref* pXrefElementData = m_pXrefElementData;
		if (pXrefElementData != null)
		{
			Module1.purge_scan_detail(pXrefElementData);
			m_pXrefElementData = null;
		}
		mResetZoom();
		m_first_srp_indx_disp = -1;
		m_last_srp_indx_disp = -1;
		m_truChkCtrl_first_disp_scan_pos = -1;
		m_truChkCtrl_last_disp_scan_pos = -1;
		m_truChkCtrl_scale = -1.0;
	}

	public unsafe void mSetDataArray(byte** pointsArray, [MarshalAs(UnmanagedType.U1)] bool isLaserActive)
	{
		// Stores the pointer as given.
		m_pDataArray = pointsArray;
		m_isLaserActive = isLaserActive;
	}
}
