/*
 * Renders a bar graph element onto a bitmap from its binary description. Draw splits the element's
 * bytes into a 90-byte table and the data after it, and redraw passes both on.
 * computeBarGraphParams resolves the min and max operands through the PLC and turns the linked
 * value stored in the table into a whole percentage. drawBarGraph then picks colors from the
 * element's active state, draws the frame, and overlays a fill rectangle sized by that percentage.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
		internal class BarGraph : ColorVisionEntity
		{
				public override void Draw(Bitmap bitmap)
				{
						// HmiElementBinaryData must hold at least 90 bytes; a shorter array gives
						// a negative length here and the allocation throws.
						byte[] hmiObjectData = new byte[HmiElementBinaryData.Length - 90];
						byte[] hmiObjectTable = new byte[90];

						Array.Copy(HmiElementBinaryData, 0, hmiObjectTable, 0, hmiObjectTable.Length);
						Array.Copy(HmiElementBinaryData, 90, hmiObjectData, 0, hmiObjectData.Length);

						redraw(hmiObjectData, hmiObjectTable, bitmap);
				}

				private void redraw(byte[] objectData,
																				byte[] objectTable,
																				Bitmap bitmap)
				{
						int barGraphFillColor = objectData[4];
						int percentage = 0;
						int minValue, maxValue;
						long linkOperandValue;

						int barGraphDrawType = objectData[2];
						int pivotIndex = objectTable[48];

						// Only percentage is used afterwards, and every path through
						// computeBarGraphParams leaves it between 0 and 100.
						computeBarGraphParams(out percentage, out minValue, out maxValue, out linkOperandValue, objectTable, objectData);

						drawBarGraph(percentage, barGraphFillColor, objectTable, objectData, bitmap);
				}

				private void computeBarGraphParams(out int percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
				{
						byte[] objectDataOperand = new byte[8];

						int linkedOperandType = (int)objectTable[54];

						//Get the min and max values
						Array.Copy(objectData, 6, objectDataOperand, 0, objectDataOperand.Length);
						// Data bytes 6..13 describe the min operand and bytes 14..21 the max; each
						// is resolved through the PLC and its first value is parsed back into an
						// int, so a value outside int range makes int.Parse throw.
						OperandRequest minParameters = Utils.GetOperandStructValue(objectDataOperand, 1, ParentPageEntity.Plc);
						minValue = int.Parse(minParameters.Values[0].ToString());

						Array.Copy(objectData, 14, objectDataOperand, 0, objectDataOperand.Length);
						OperandRequest maxParameters = Utils.GetOperandStructValue(objectDataOperand, 1, ParentPageEntity.Plc);
						maxValue = int.Parse(maxParameters.Values[0].ToString());

						//Get the Linked Operand type
						Utils.en_OperandTypes type = (Utils.en_OperandTypes)linkedOperandType;

						// The linked value sits at table bytes 58..61. For the DW operand types it
						// is read unsigned, so values above int.MaxValue stay positive, which is
						// why it is held in a long.
						switch (type)
						{
								case Utils.en_OperandTypes.DW:
								case Utils.en_OperandTypes.SystemDW:
								case Utils.en_OperandTypes.FastDW:

										{
												linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
												break;
										}
								default:
										{
												linkOperandValue = BitConverter.ToInt32(objectTable, 58);
												break;
										}
						}

						// The subtractions are done in long so a wide min-to-max span cannot
						// overflow int.
						long linkOperandValueAfterSubtractingMin = linkOperandValue - minValue;
						long totalRange = (long)maxValue - minValue;
						long halfRange = totalRange / 2;

						// Values at or above max clamp to 100 and values below min to 0 before
						// dividing; this also avoids a divide by zero when min equals max.
						if (linkOperandValue >= maxValue)
						{
								percentage = 100;
								return;
						}

						if (linkOperandValue < minValue)
						{
								percentage = 0;
								return;
						}

						// This line is reached only when min <= value < max, so totalRange is
						// positive. Adding halfRange rounds to the nearest percent: min 0, max 200
						// and value 51 give (5100 + 100) / 200 = 26.
						percentage = (int)((100 * linkOperandValueAfterSubtractingMin + halfRange) / totalRange);
				}

				private void drawBarGraph(int percentage,
																				int barGraphFillColor,
																				byte[] objectTable,
																				byte[] objectData,
																				Bitmap bitmap)
				{
						Int16 width, height;
						byte[] hmiObjectPoints = new byte[8];

						int cellEdgeColor = objectTable[4];
						int cellEdgeWidth = objectTable[70];
						int textColorPerLevel = objectTable[74];

						// These table sizes set the frame and the fill extent, while
						// getLineStructParameter, fed table bytes 40..47, supplies the position
						// used below.
						width = BitConverter.ToInt16(objectTable, 40);
						height = BitConverter.ToInt16(objectTable, 42);

						DrawingUtils.en_BarGraphDrawType barGraphDrawType = (DrawingUtils.en_BarGraphDrawType)objectData[3];
						DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
						DrawingUtils.en_GradientPivotColors gradientPivotColors = (DrawingUtils.en_GradientPivotColors)objectTable[48];
						DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
						Array.Copy(objectTable, 40, hmiObjectPoints, 0, hmiObjectPoints.Length);
						int tempWidth;
						int tempHeight;
						int tempLeft;
						int tempTop;
						DrawingUtils.getLineStructParameter(hmiObjectPoints, out tempWidth, out tempHeight, out tempLeft, out tempTop, ParentPageEntity.Width);

						// The touch override writes ActiveElementOperands on the entity itself, so
						// it stays set after this call returns.
						if (TouchStatus == 1 && cellEdgeColor == 8)
						{
								ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
						}

						// Each state replaces the frame color and fill color with page-level or
						// table-level indexes. Hide instead paints the page background over the
						// element's area and skips the bar.
						switch (ActiveElementOperands)
						{
								case en_ActiveElementOperands.Disable:
										gradientPivotColors = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.DisableModeColorAsIndex;
										barGraphFillColor = ParentPageEntity.DisableModeTextColorAsIndex;
										break;
								case en_ActiveElementOperands.Marking:
										gradientPivotColors = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.MarkingViewColorAsIndex;
										barGraphFillColor = ParentPageEntity.MarkingViewTextColorAsIndex;
										break;
								case en_ActiveElementOperands.Focus:
										gradientPivotColors = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.FocusColorAsIndex;
										barGraphFillColor = ParentPageEntity.FocusTextColorAsIndex;
										break;
								case en_ActiveElementOperands.TouchColor:
										gradientPivotColors = (DrawingUtils.en_GradientPivotColors)cellEdgeWidth;
										barGraphFillColor = textColorPerLevel;
										break;
								case en_ActiveElementOperands.Hide:
										DrawingUtils.DrawFlatRectangle(tempLeft,
							tempTop,
							tempWidth,
							tempHeight,
							ParentPageEntity.BackColor,
							bitmap);
										return;
						}

						int Width = 0, Height = 0;
						int Left = 0, Top = 0;

						// Gradient frames keep a 4-pixel border on every side, so the fill uses
						// width-8 or height-8. For BottomToTop with height 100 at 30 percent, flat
						// gives Height 30 and Top tempTop+70, while gradient gives Height
						// 92*30/100 = 27 and Top tempTop+69, ending 4 pixels above the bottom.
						switch (barGraphDrawType)
						{
								case DrawingUtils.en_BarGraphDrawType.BottomToTop:
										Width = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? width - 8 : width;
										Height = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? ((height - 8) * percentage) / 100 : (height * percentage) / 100;
										Top = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempTop + (height - Height) - 4 : (tempTop + height) - Height;
										Left = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempLeft + 4 : tempLeft;
										break;
								case DrawingUtils.en_BarGraphDrawType.TopToBottom:
										Width = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? width - 8 : width;
										Height = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? ((height - 8) * percentage) / 100 : (height * percentage) / 100;
										Top = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempTop + 4 : tempTop;
										Left = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempLeft + 4 : tempLeft;
										break;
								case DrawingUtils.en_BarGraphDrawType.LeftToRight:
										Width = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? ((width - 8) * percentage) / 100 : (width * percentage) / 100;
										Height = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? height - 8 : height;
										Top = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempTop + 4 : tempTop;
										Left = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempLeft + 4 : tempLeft;
										break;
								case DrawingUtils.en_BarGraphDrawType.RightToLeft:
										Width = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? ((width - 8) * percentage) / 100 : (width * percentage) / 100;
										Height = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? height - 8 : height;
										Top = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? tempTop + 4 : tempTop;
										// RightToLeft anchors the fill to the frame's right edge
										// by subtracting the fill width from it.
										Left = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (tempLeft + width) - 4 - Width : (tempLeft + width) - Width;
										break;
								// An unrecognised direction leaves the fill at zero size and
								// position.
								default:
										break;
						}

						// The frame is drawn first so the fill rectangle drawn last overlays it.
						if (rectAppearance == DrawingUtils.en_RectAppearance.Flat)
						{
								DrawingUtils.DrawFlatRectangle(tempLeft, tempTop, width, height, DrawingUtils.GetRgbOfGradientPivotColor(gradientPivotColors), bitmap);
						}
						else
						{
								DrawingUtils.DrawRectangleWithGradientEdges(tempLeft, tempTop, width, height, gradientPivotColors, buttonState, bitmap);
						}
						DrawingUtils.DrawFlatRectangle(Left, Top, Width, Height, barGraphFillColor, bitmap);
				}
		}
}
