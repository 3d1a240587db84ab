/*
 * Builds diagnostic views of a symbol image and overlays the grid, edge, circle and region
 * markings for one decoded area onto the camera panel. The ShowDiagnosticImage overloads pick a
 * bitmap from tcObj and hand it to DrawCode. GetGridImage converts the GDI bitmap to a frozen WPF
 * bitmap and stores the image type, grid mask, area index and enlarge flag in the saved fields.
 * ReDrawScaledGridsSeparately reads those saved fields, so GetGridImage must run first; it maps
 * every coordinate into panel pixels using the caller's offsets and the camera's current ScaleX.
 * CopyComplexArray and SaveImage are standalone helpers for complex-valued arrays.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Bitmap = System.Drawing.Bitmap;

namespace TruCheckUSB
{
	public partial class ZendaNor : System.Windows.Controls.UserControl
	{
		#region Diagnostic code

		/// <summary>
		/// Copies the real and imaginary parts element by element over the top-left size-by-size
		/// block, so both arrays need at least size entries in each dimension or the indexer
		/// throws.
		/// </summary>
		private void CopyComplexArray(FFTTools.ComplexManaged[,] from, FFTTools.ComplexManaged[,] to, int size)
		{
			for(int i = 0; i < size; i++)
			{
				for(int j = 0; j < size; j++)
				{
					to[i, j].real = from[i, j].real;
					to[i, j].imag = from[i, j].imag;
				}
			}
		}

		/// <summary>
		/// Writes a size-by-size black and white bitmap of the real parts to the file path in name.
		/// </summary>
		private void SaveImage(string name, FFTTools.ComplexManaged[,] c, int size)
		{
			System.Drawing.Bitmap image = new System.Drawing.Bitmap(size, size);
			double maxValue = 0;
			for(int y = 0; y < size; y++)
			{
				for(int x = 0; x < size; x++)
				{
					if(Math.Abs(c[y, x].real) > maxValue)
					{
						maxValue = Math.Abs(c[y, x].real);
					}
				}
			}
			for(int y = 0; y < size; y++)
			{
				for(int x = 0; x < size; x++)
				{
					// Thresholds on the absolute real part: for example, -0.5 gives a white pixel
					// and 0.005 gives a black one.
					if(Math.Abs(c[y, x].real) > 0.01)
					{
						image.SetPixel(y, x, System.Drawing.Color.FromArgb(255, 255, 255));
					}
					else
					{
						image.SetPixel(y, x, System.Drawing.Color.FromArgb(0, 0, 0));
					}
				}
			}
			image.Save(name);
		}



		/// <summary>
		/// Redraws whichever image type is currently on the panel, using the stored imageOnPanel
		/// value.
		/// </summary>
		public void ShowDiagnosticImage(bool enlarge, byte grid)
		{
			ShowDiagnosticImage(imageOnPanel, enlarge, grid);
		}

		/// <summary>
		/// Records the requested type in imageOnPanel even before a bitmap is fetched, so a later
		/// call to the two-argument overload repeats this type.
		/// </summary>
		public void ShowDiagnosticImage(ImageType type, bool enlarge, byte grid)
		{
			// While the laser is active or live mode is on, returns without changing the panel or
			// imageOnPanel.
			if(isLaserActive || InLiveMode) return;
			Bitmap image = null;
			imageOnPanel = type;
			// Only BW, Blurred and Original fetch a bitmap here; any other type leaves image null
			// when DrawCode is called.
			switch(imageOnPanel)
			{
				case ImageType.BW:
					image = tcObj.GetBWImage();
					break;
				case ImageType.Blurred:
					image = tcObj.GetBlurImage();
					break;
				case ImageType.Original:
					image = tcObj.GetScanImage();
					break;
			}
			DrawCode(image, enlarge, grid);
		}

		/// <summary>
		/// Returns null while the laser is active; unlike the Show overloads, it does not check
		/// live mode.
		/// </summary>
		public Bitmap GetDiagnosticImage(ImageType type, int areaIndex)
		{
			if(isLaserActive) return null;
			return tcObj.GetSymbolImage(type, areaIndex);
		}

		/// <summary>
		/// Same guard as the other overloads, but routes through GetGridImage so the saved grid
		/// state is refreshed for later redraws.
		/// </summary>
		public void ShowDiagnosticImage(ImageType type, bool enlarge, int whichGrid, int areaIndex)
		{
			if(isLaserActive || InLiveMode) return;
			imageOnPanel = type;
			GetGridImage(type, enlarge, whichGrid, areaIndex);
		}

		/// <summary>
		/// Returns the symbol image as a frozen 96 DPI Pbgra32 bitmap, draws it via DrawCode, and
		/// leaves type, grid mask, area index and enlarge in the saved fields for
		/// ReDrawScaledGridsSeparately.
		/// </summary>
		public RenderTargetBitmap GetGridImage(ImageType type, bool enlarge, int whichGrid, int areaIndex)
		{
			// Saved before any drawing, so the grid redraw sees the new area and mask even if
			// conversion later throws.
			savedImageType = type;
			savedWhichGrid = whichGrid;
			savedAreaIndex = areaIndex;
			savedEnlarge = enlarge;
			Bitmap image;
			// The Original image is requested with area index -1 rather than a specific area; the
			// other types use the given area.
			if(type == ImageType.Original)
			{
				image = tcObj.GetSymbolImage(type, -1);
			}
			else
			{
				image = tcObj.GetSymbolImage(type, areaIndex);
			}
			truCheckCamera.zendaNor = this;
			// The image must not be null, because lock on a null reference throws
			// ArgumentNullException.
			lock(image)
			{
				// GetHbitmap creates a GDI handle that the finally block releases whether or not
				// the conversion below succeeds.
				IntPtr hbitmap = image.GetHbitmap();
				RenderTargetBitmap rtb;
				try
				{
					// The BitmapSource is drawn into a DrawingVisual and rendered into a
					// RenderTargetBitmap sized to the source's width and height.
					BitmapSource bs = Imaging.CreateBitmapSourceFromHBitmap(hbitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
					DrawingVisual dv = new DrawingVisual();
					System.Windows.Media.DrawingContext ctxt = dv.RenderOpen();
					ctxt.DrawImage(bs, new Rect(0, 0, bs.Width, bs.Height));
					ctxt.Close();
					rtb = new RenderTargetBitmap((int)bs.Width, (int)bs.Height, 96, 96, PixelFormats.Pbgra32);
					rtb.Render(dv);
					// Freezing makes the bitmap immutable, which WPF requires before a Freezable
					// can be used from threads other than its creator.
					rtb.Freeze();
					truCheckCamera.zendaNor = this;
					// BW images use nearest-neighbour scaling so module edges stay hard when
					// zoomed; Original, Blurred and every other type use low-quality smoothing.
					switch(type)
					{
						case ImageType.Original:
						case ImageType.Blurred:
							RenderOptions.SetBitmapScalingMode(truCheckCamera.CanvasControl, BitmapScalingMode.LowQuality);
							break;
						case ImageType.BW:
							RenderOptions.SetBitmapScalingMode(truCheckCamera.CanvasControl, BitmapScalingMode.NearestNeighbor);
							break;
						default:
							RenderOptions.SetBitmapScalingMode(truCheckCamera.CanvasControl, BitmapScalingMode.LowQuality);
							break;
					}
					DrawCode(rtb, enlarge);
				}
				finally
				{
					DeleteObject(hbitmap); // necessary, frees the GDI bitmap handle
				}
				savedImageType = type;
				savedWhichGrid = whichGrid;
				savedAreaIndex = areaIndex;
				savedEnlarge = enlarge;
				return rtb;
			}
		}
		/// <summary>
		/// Redraws every overlay for the saved area and grid mask on GridCanvas at the given image
		/// offsets. Each point (x, y) maps to ((x - offsetX) * gridScale + centre.X, (y - offsetY)
		/// * gridScale + centre.Y). For example, x = 12, offsetX = 10, gridScale = 4 and centre.X =
		/// 200 give 208.
		/// </summary>
		public void ReDrawScaledGridsSeparately(double offsetX, double offsetY)
		{
			int x, j, k, m;
			double y1, x1;
			double y2, x2;
			int areaIndex = savedAreaIndex;
			int whichGrid = savedWhichGrid;
			// The offsets are stored before the availability check, so they are kept even when
			// nothing is drawn.
			savedPreviousOffsetX = offsetX;
			savedPreviousOffsetY = offsetY;
			currentOffsetX = offsetX;
			currentOffsetY = offsetY;
			// With no symbol results for the saved area, returns early and leaves the existing
			// GridCanvas children in place.
			if(!tcObj.GetSymbolResultsAvailable(savedAreaIndex)) return;
			gridScale = truCheckCamera.scaleTransform.ScaleX;
			// Panel centre inside the canvas margin: an ActualWidth of 800 with a left margin of
			// 50 gives 800/2 - 50 - 1 = 349.
			centerCameraPanelPoint = new Point(truCheckCamera.ActualWidth / 2 - truCheckCamera.CanvasControl.Margin.Left - 1,
											   truCheckCamera.ActualHeight / 2 - truCheckCamera.CanvasControl.Margin.Top - 1);

			// Old overlay children are removed before the new bitmap is drawn, so overlays do not
			// pile up across redraws.
			truCheckCamera.GridCanvas.Children.Clear();
			Brush dataBrush = new SolidColorBrush(Colors.Green);
			Brush circleBrush = new SolidColorBrush(Colors.Green);
			truCheckCamera.GridCanvas.Visibility = Visibility.Visible;
			// The drawing bitmap is sized to the grid canvas's current actual size; this size also
			// sets the output bitmap below.
			RenderTargetBitmap rtb = new RenderTargetBitmap((int)truCheckCamera.GridCanvas.ActualWidth, (int)truCheckCamera.GridCanvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);

			truCheckCamera.CanvasControl.Visibility = Visibility.Visible;
			// When this flag is set, nothing is drawn, so the canvas stays visible but empty after
			// the Clear above.
			if(!keepGridHiddenAfterAnimationIsComplete)
			{
				lock(rtb)
				{
					DrawingVisual dv = new DrawingVisual();
					DrawingContext dc = dv.RenderOpen();
					// A mask of 0 skips all overlays, but an empty bitmap is still rendered and
					// passed on at the end.
					if(savedWhichGrid > 0)
					{
						int symbParam = tcObj.GetSymbolSymbology(areaIndex);
						int numRows = tcObj.GetSymbolRows(savedAreaIndex);
						int numCols = tcObj.GetSymbolCols(savedAreaIndex);
						// Half the quiet-zone module count becomes the inset used for the edge
						// lines; for example, 4 quiet-zone modules give an inset of 2.
						int gridSize = tcObj.GetSymbolQZmodules(savedAreaIndex) / 2;
						double circleRadiusMm = tcObj.GetSymbolDiameter(savedAreaIndex) / 2;
						// Symbology values other than 4 and 5 use the row and column grid below; 4
						// and 5 take the two branches that follow.
						if(symbParam != 4 && symbParam != 5)
						{

							// Bit 1 of the mask draws the module grid.
							if((savedWhichGrid & 1) == 1)
							{
								// For symbology 0, 1 and 2, the grid is drawn per defined region;
								// any other value draws one grid over all rows and columns.
								if(symbParam == 1 || symbParam == 0 || symbParam == 2)
								{
									int number = tcObj.GetNumberOfDefinedRegions(areaIndex);

									for(x = 0; x < number; x++)
									{
										// Corners 0 and 2 give the region's row range and corners
										// 0 and 1 its column range.
										y1 = tcObj.GetRegionYCoordinate(areaIndex, x, 0);
										y2 = tcObj.GetRegionYCoordinate(areaIndex, x, 2);

										x1 = tcObj.GetRegionXCoordinate(areaIndex, x, 0);
										x2 = tcObj.GetRegionXCoordinate(areaIndex, x, 1);

										// Each pair is swapped into ascending order so the start
										// is never above the end.
										if(y2 < y1)
										{
											double tempy = y2;
											y2 = y1;
											y1 = tempy;
										}

										if(x2 < x1)
										{
											double tempx = x2;
											x2 = x1;
											x1 = tempx;
										}

										// Bounds are truncated to int and the end gets +1. For
										// example, y1 = 5.7 and y2 = 2.3 swap, then pass rows 2
										// and 6.
										DrawAreaGrid((int)y1, (int)y2 + 1, (int)x1, (int)x2 + 1, areaIndex, offsetX, offsetY, dc);
									}
								}
								else
								{
									DrawAreaGrid(0, numRows, 0, numCols, areaIndex, offsetX, offsetY, dc);
								}
							}

							// Bit 8 draws red lines through module centres in direction 1, inset
							// by gridSize on each side. For example, 20 rows with gridSize 2 give
							// horizontal lines for rows 2 to 17, running from column 2 to column
							// numCols - 3.
							if((whichGrid & 8) == 8)
							{
								Brush edgeBrush = new SolidColorBrush(Colors.Red);
								edgeBrush.Opacity = 0.75;
								for(x = gridSize; x < numRows - gridSize; x++)
								{
									y1 = tcObj.GetCenterYDir(areaIndex, (byte)1, x, gridSize);
									x1 = tcObj.GetCenterXDir(areaIndex, (byte)1, x, gridSize);
									y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, x, numCols - 1 - gridSize);
									x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, x, numCols - 1 - gridSize);
									dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																		new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
								}
								// Same inset rule for the columns, drawing each line from row
								// gridSize to row numRows - 1 - gridSize.
								for(x = gridSize; x < numCols - gridSize; x++)
								{
									y1 = tcObj.GetCenterYDir(areaIndex, (byte)1, gridSize, x);
									x1 = tcObj.GetCenterXDir(areaIndex, (byte)1, gridSize, x);
									y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, numRows - 1 - gridSize, x);
									x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, numRows - 1 - gridSize, x);
									dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																		new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
								}
							}

							// Bit 2 draws filled circles and bit 4 draws outlines only, both at
							// each module centre from direction 0.
							if((whichGrid & 2) == 2 || (whichGrid & 4) == 4)
							{
								Point pt = new Point();
								for(j = 0; j < numRows; j++)
								{
									for(k = 0; k < numCols; k++)
									{
										y1 = tcObj.GetCenterYDir(areaIndex, (byte)0, j, k);
										x1 = tcObj.GetCenterXDir(areaIndex, (byte)0, j, k);
										byte color = tcObj.GetCircleColor(areaIndex, j, k);
										// Each listed color code picks a matching fill and
										// outline; any other code gets a fully transparent brush,
										// so that module shows nothing.
										switch(color)
										{
											case 2:
												circleBrush = new SolidColorBrush(Colors.Green);
												dataBrush = new SolidColorBrush(Colors.Green);
												break;
											case 10:
												circleBrush = new SolidColorBrush(Color.FromArgb(255, 137, 226, 50));
												dataBrush = new SolidColorBrush(Color.FromArgb(255, 137, 226, 50));
												break;
											case 12:
												circleBrush = new SolidColorBrush(Color.FromArgb(255, 255, 64, 96));
												dataBrush = new SolidColorBrush(Color.FromArgb(255, 255, 64, 96));
												break;
											case 14:
												circleBrush = new SolidColorBrush(Colors.Yellow);
												dataBrush = new SolidColorBrush(Colors.Yellow);
												break;
											case 4:
												circleBrush = new SolidColorBrush(Colors.Red);
												dataBrush = new SolidColorBrush(Colors.Red);
												break;
											default:
												circleBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
												dataBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
												break;
										}
										// Bit 4 replaces the fill with a transparent brush,
										// leaving only the colored outline.
										if((whichGrid & 4) == 4)
										{
											circleBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
										}
										// Fill opacity 0.3 and outline opacity 0.5 are set after
										// the color choice so they apply to whichever brush was
										// chosen.
										circleBrush.Opacity = 0.3;
										dataBrush.Opacity = 0.5;
										pt.X = (x1 - offsetX) * gridScale + centerCameraPanelPoint.X;
										pt.Y = (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y;
										// The radius is half of GetSymbolDiameter scaled by
										// gridScale, so circles grow and shrink with the zoom.
										dc.DrawEllipse(circleBrush, new Pen(dataBrush, 1), pt,
														circleRadiusMm * gridScale, circleRadiusMm * gridScale);
									}
								}
							}
						}
						else if(symbParam == 4) // Micro PDF, modules are staggered up and down
						{
							// Walks a fixed 30-by-33 lattice. Each cell builds a mask m where bit
							// 1 links to (k, j+1), bit 2 and bit 4 link to the next column with a
							// row shift that depends on whether k is odd, and bit 8 draws the
							// module circle.
							for(j = 0; j < 30; j++)
							{
								for(k = 0; k < 33; k++)
								{
									m = 0;
									// Even columns always get bit 8. For example, k = 0, j = 0
									// gives m = 8|1|2 = 11, because j > 0 fails and bit 4 is not
									// set.
									if(k % 2 == 0)
									{
										m |= 8;
										if(j < 29) m |= 1;
										if(k < 32)
										{
											if(j > 0) m |= 4;
											if(j < 29) m |= 2;
										}
									}
									else
									{
										// In odd columns every bit depends on row limits. For
										// example, k = 1, j = 28 gives 8|4|2 = 14, because j < 28
										// fails and drops bit 1.
										if(j < 29) m |= 8;
										if(j < 28) m |= 1;
										if(j < 29) m |= 4;
										if(j < 29) m |= 2;
									}
									// Cell (16, 14) keeps only its circle, with no lines.
									if(k == 16 && j == 14)
									{
										m = 8;
									}
									else
									{
										// Cells in this central block are skipped entirely. The
										// else-if chain below removes single link bits from cells
										// on the block's border. For example, k = 11, j = 10
										// starts at 15 and subtracts 3, leaving 12, so links 1 and
										// 2 are dropped.
										if((k == 11 && j > 10 && j <= 15)
										|| (k == 12 && j > 10 && j <= 17)
										|| (k == 13 && j > 9 && j <= 17)
										|| (k == 14 && j > 9 && j <= 18)
										|| (k == 15 && j > 8 && j <= 18)
										|| (k == 16 && j > 8 && j <= 19)
										|| (k == 17 && j > 8 && j <= 18)
										|| (k == 18 && j > 9 && j <= 18)
										|| (k == 19 && j > 9 && j <= 17)
										|| (k == 20 && j > 10 && j <= 17)
										|| (k == 21 && j > 10 && j <= 16)) continue;
										else if(k == 10 && j == 11) m -= 2;
										else if(k == 11 && j == 10) m -= 3;
										else if(k == 12 && j == 10) m -= 3;
										else if(k == 13 && j == 9) m -= 3;
										else if(k == 14 && j == 9) m -= 3;
										else if(k == 15 && j == 8) m -= 3;
										else if(k == 16 && j == 8) m--;
										else if(k == 17 && j == 8) m--;
										else if(k == 18 && j == 9) m--;
										else if(k == 19 && j == 9) m--;
										else if(k == 20 && j == 10) m--;
										else if(k == 21 && j == 10) m--;
										else if(k == 10 && j == 16) m -= 4;
										else if(k == 11 && j == 16) m -= 6;
										else if(k == 11 && j == 17) m -= 4;
										else if(k == 12 && j == 18) m -= 4;
										else if(k == 13 && j == 18) m -= 4;
										else if(k == 14 && j == 19) m -= 4;
										else if(k == 15 && j == 19) m -= 4;
										else if(k == 10 && j > 11 && j < 16) m -= 6;
									}
									// The lattice index is passed to the tcObj centre getters as
									// (k, j), column first, unlike the (row, column) order in the
									// branch above.
									if((savedWhichGrid & 1) == 1)
									{
										Brush edgeBrush = new SolidColorBrush(Colors.Yellow);
										edgeBrush.Opacity = 0.75;
										y1 = tcObj.GetCenterYDir(areaIndex, (byte)0, k, j);
										x1 = tcObj.GetCenterXDir(areaIndex, (byte)0, k, j);
										if((m & 1) > 0)
										{
											y2 = tcObj.GetCenterYDir(areaIndex, (byte)0, k, j + 1);
											x2 = tcObj.GetCenterXDir(areaIndex, (byte)0, k, j + 1);
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
										if((m & 2) > 0)
										{
											// Odd columns link to row j + 1 in the next column and
											// even columns to row j, so the diagonal follows the
											// staggered column offset.
											if(k % 2 == 1)
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)0, k + 1, j + 1);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)0, k + 1, j + 1);
											}
											else
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)0, k + 1, j);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)0, k + 1, j);
											}
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
										if((m & 4) > 0)
										{
											// The second diagonal uses row j for odd columns and
											// row j - 1 for even ones; even columns set bit 4 only
											// when j > 0, which keeps j - 1 in range.
											if(k % 2 == 1)
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)0, k + 1, j);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)0, k + 1, j);
											}
											else
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)0, k + 1, j - 1);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)0, k + 1, j - 1);
											}
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
									}
									// Draws the same links again in red using direction 1 centres,
									// when bit 8 of the saved mask is set.
									if((savedWhichGrid & 8) == 8)
									{
										Brush edgeBrush = new SolidColorBrush(Colors.Red);
										edgeBrush.Opacity = 0.75;
										y1 = tcObj.GetCenterYDir(areaIndex, (byte)1, k, j);
										x1 = tcObj.GetCenterXDir(areaIndex, (byte)1, k, j);
										if((m & 1) > 0)
										{
											y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, k, j + 1);
											x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, k, j + 1);
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
										if((m & 2) > 0)
										{
											if(k % 2 == 1)
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, k + 1, j + 1);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, k + 1, j + 1);
											}
											else
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, k + 1, j);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, k + 1, j);
											}
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
										if((m & 4) > 0)
										{
											if(k % 2 == 1)
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, k + 1, j);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, k + 1, j);
											}
											else
											{
												y2 = tcObj.GetCenterYDir(areaIndex, (byte)1, k + 1, j - 1);
												x2 = tcObj.GetCenterXDir(areaIndex, (byte)1, k + 1, j - 1);
											}
											dc.DrawLine(new Pen(edgeBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
																				new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
										}
									}
									if((whichGrid & 2) == 2 || (whichGrid & 4) == 4)
									{
										if((m & 8) > 0)
										{
											y1 = tcObj.GetCenterYDir(areaIndex, (byte)0, k, j);
											x1 = tcObj.GetCenterXDir(areaIndex, (byte)0, k, j);
											byte color = tcObj.GetCircleColor(areaIndex, k, j);
											// This switch lists only color codes 2, 14 and 4; any
											// other code, including ones the other branch colors,
											// gets a transparent brush here.
											switch(color)
											{
												case 2:
													circleBrush = new SolidColorBrush(Colors.Green);
													dataBrush = new SolidColorBrush(Colors.Green);
													break;
												case 14:
													circleBrush = new SolidColorBrush(Colors.Yellow);
													dataBrush = new SolidColorBrush(Colors.Yellow);
													break;
												case 4:
													circleBrush = new SolidColorBrush(Colors.Red);
													dataBrush = new SolidColorBrush(Colors.Red);
													break;
												default:
													circleBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
													dataBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
													break;
											}
											if((whichGrid & 4) == 4)
											{
												circleBrush = new SolidColorBrush(Color.FromArgb(0, 255, 255, 255));
											}
											circleBrush.Opacity = 0.3;
											dataBrush.Opacity = 0.5;
											dc.DrawEllipse(circleBrush, new Pen(dataBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
															circleRadiusMm * gridScale, circleRadiusMm * gridScale);
										}
									}
								}
							}
						}
						else // Maxi Code, modules form hexagons arranged in rows
						{
							// Symbology 5 draws one polygon per defined region through DrawPolygon
							// and no circles.
							int number = tcObj.GetNumberOfDefinedRegions(areaIndex);

							for(x = 0; x < number; x++)
							{
								DrawPolygon(dc, areaIndex, x);
							}
						}
						// For symbology 0 with mask bits 1 and 2 both set, draws thick blue lines
						// from the upper-left corner to the lower-left and from the lower-right
						// corner to the lower-left.
						if(tcObj.GetSymbolSymbology(areaIndex) == 0 && (whichGrid & 1) == 1 && (whichGrid & 2) == 2)
						{
							// test qr perimeter
							Brush qrRegionBrush = new SolidColorBrush(Colors.Blue);
							qrRegionBrush.Opacity = 0.75;
							int numDataRegions = tcObj.GetSymbolNumDataRegions(areaIndex);
							// A data-region count of 0 still draws one outline using region index
							// 0; otherwise each region gets its own outline.
							if(numDataRegions == 0)
							{
								y1 = tcObj.GetSymbolUpperLeftY(areaIndex, 0);
								x1 = tcObj.GetSymbolUpperLeftX(areaIndex, 0);
								y2 = tcObj.GetSymbolLowerLeftY(areaIndex, 0);
								x2 = tcObj.GetSymbolLowerLeftX(areaIndex, 0);
								dc.DrawLine(new Pen(qrRegionBrush, 3), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
									new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));

								y1 = tcObj.GetSymbolLowerRightY(areaIndex, 0);
								x1 = tcObj.GetSymbolLowerRightX(areaIndex, 0);
								dc.DrawLine(new Pen(qrRegionBrush, 3), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
									new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
							}
							else
							{
								for(x = 0; x < numDataRegions; x++)
								{
									y1 = tcObj.GetSymbolUpperLeftY(areaIndex, x);
									x1 = tcObj.GetSymbolUpperLeftX(areaIndex, x);
									y2 = tcObj.GetSymbolLowerLeftY(areaIndex, x);
									x2 = tcObj.GetSymbolLowerLeftX(areaIndex, x);
									dc.DrawLine(new Pen(qrRegionBrush, 3), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
									new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));

									y1 = tcObj.GetSymbolLowerRightY(areaIndex, x);
									x1 = tcObj.GetSymbolLowerRightX(areaIndex, x);
									dc.DrawLine(new Pen(qrRegionBrush, 3), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
										new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
								}
							}
						}
						// AS9132 bad-module marks are drawn when the count is positive and the
						// mask has bits 1 and 2 together, or bit 16.
						if(tcObj.GetSymbolAS9132NumBadModules(areaIndex) > 0)
						{
							if(((whichGrid & 1) == 1 && (whichGrid & 2) == 2) || (whichGrid & 16) == 16)
							{
								Brush badModuleBrush = new SolidColorBrush(Colors.Blue);
								// The count is re-read from tcObj on each loop test.
								for(x = 0; x < tcObj.GetSymbolAS9132NumBadModules(areaIndex); x++)
								{
									byte bmColor = (byte)tcObj.GetSymbolModColorAS9132BadModule(areaIndex, x);
									// Code 1 gives blue and code 14 gives yellow; any other code
									// keeps the brush from the previous module, or the initial
									// blue on the first module.
									switch(bmColor)
									{
										case 1:
											badModuleBrush = new SolidColorBrush(Colors.Blue);
											break;
										case 14:
											badModuleBrush = new SolidColorBrush(Colors.Yellow);
											break;
									}
									badModuleBrush.Opacity = 0.75;
									// Each bad module gets two lines, one from corner 0 to corner
									// 1 and one from corner 2 to corner 3.
									y1 = tcObj.GetSymbolYCornerPointAS9132BadModule(areaIndex, x, 0);
									x1 = tcObj.GetSymbolXCornerPointAS9132BadModule(areaIndex, x, 0);
									y2 = tcObj.GetSymbolYCornerPointAS9132BadModule(areaIndex, x, 1);
									x2 = tcObj.GetSymbolXCornerPointAS9132BadModule(areaIndex, x, 1);
									dc.DrawLine(new Pen(badModuleBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
										new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));

									y1 = tcObj.GetSymbolYCornerPointAS9132BadModule(areaIndex, x, 2);
									x1 = tcObj.GetSymbolXCornerPointAS9132BadModule(areaIndex, x, 2);
									y2 = tcObj.GetSymbolYCornerPointAS9132BadModule(areaIndex, x, 3);
									x2 = tcObj.GetSymbolXCornerPointAS9132BadModule(areaIndex, x, 3);
									dc.DrawLine(new Pen(badModuleBrush, 1), new Point((x1 - offsetX) * gridScale + centerCameraPanelPoint.X, (y1 - offsetY) * gridScale + centerCameraPanelPoint.Y),
										new Point((x2 - offsetX) * gridScale + centerCameraPanelPoint.X, (y2 - offsetY) * gridScale + centerCameraPanelPoint.Y));
								}
							}
						}
					}

					// The context must be closed before rendering, or the visual's content is not
					// committed.
					dc.Close();
					// The output bitmap takes its size from the canvas-sized bitmap above, and is
					// frozen before DrawCodeGrid receives it.
					RenderTargetBitmap rtb2 = new RenderTargetBitmap((int)rtb.Width, (int)rtb.Height, 96, 96, PixelFormats.Pbgra32);
					rtb2.Render(dv);
					rtb2.Freeze();
					DrawCodeGrid(rtb2, false);
				}
			}
		}
		#endregion
	}
}
