/*
 * Removes redundant keyframes, in place, from every animation in a loaded Spine skeleton data set.
 * In each translate, rotate, scale, color or attachment timeline, an interior frame is marked when
 * its values equal both neighbours' values. RemoveElements then rebuilds the frame array, and its
 * curve or name array, without the marked frames. First and last frames are never removed, and
 * other timeline types are left as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;

public class SkeletonLesser
{
	public SkeletonLesser()
	{
	}

	/// <summary>
	/// Derived from http://ko.esotericsoftware.com/forum/Smaller-Animations-7823
	/// </summary>
	/// <param name="data">Data.</param>
	public static void LessAnimation(Spine.SkeletonData data)
	{
		foreach(var a in data.Animations)
		{
			foreach(var t in a.Timelines)
			{
				var type = t.GetType();

				if(type == typeof(TranslateTimeline))
				{
					var tl = (TranslateTimeline)t;

					// Enumerable.Range throws on a negative count, which a FrameCount of 0 or 1
					// would give, and two frames have no interior frame anyway.
					if(tl.FrameCount < 3)
					{
						continue;
					}

					// Each frame is three floats: the first (time) is skipped, and x and y are
					// compared with the previous and next frame. Example: values
					// (5,5),(5,5),(5,5),(8,0) test frames 1 and 2, and only frame 1 matches both
					// neighbours.
					var removalIndexes = Enumerable.Range(1, tl.FrameCount - 2).Where(i =>
					{
						return
							tl.Frames[i * 3 + 1] == tl.Frames[(i - 1) * 3 + 1] && tl.Frames[i * 3 + 2] == tl.Frames[(i - 1) * 3 + 2] &&
							tl.Frames[i * 3 + 1] == tl.Frames[(i + 1) * 3 + 1] && tl.Frames[i * 3 + 2] == tl.Frames[(i + 1) * 3 + 2];
					}).ToArray();

					if(removalIndexes.Any())
					{
						// Curves come in blocks of six; offset -1 numbers block k as k+1, so
						// dropping frame i drops block i-1.
						tl.Curves = RemoveElements(tl.Curves, removalIndexes, 6, -1).ToArray();
						tl.Frames = RemoveElements(tl.Frames, removalIndexes, 3, 0).ToArray();
					}
				}
				else if(type == typeof(RotateTimeline))
				{
					var tl = (RotateTimeline)t;

					if(tl.FrameCount < 3)
					{
						continue;
					}

					var removalIndexes = Enumerable.Range(1, tl.FrameCount - 2).Where(i =>
					{
						// Each frame is two floats, and only the angle after the time is compared.
						return
							tl.Frames[i * 2 + 1] == tl.Frames[(i - 1) * 2 + 1] &&
							tl.Frames[i * 2 + 1] == tl.Frames[(i + 1) * 2 + 1];
					}).ToArray();

					if(removalIndexes.Any())
					{
						tl.Curves = RemoveElements(tl.Curves, removalIndexes, 6, -1).ToArray();
						tl.Frames = RemoveElements(tl.Frames, removalIndexes, 2, 0).ToArray();
					}
				}
				else if(type == typeof(ScaleTimeline))
				{
					var tl = (ScaleTimeline)t;

					if(tl.FrameCount < 3)
					{
						continue;
					}

					var removalIndexes = Enumerable.Range(1, tl.FrameCount - 2).Where(i =>
					{
						return
							tl.Frames[i * 3 + 1] == tl.Frames[(i - 1) * 3 + 1] && tl.Frames[i * 3 + 2] == tl.Frames[(i - 1) * 3 + 2] &&
							tl.Frames[i * 3 + 1] == tl.Frames[(i + 1) * 3 + 1] && tl.Frames[i * 3 + 2] == tl.Frames[(i + 1) * 3 + 2];
					}).ToArray();

					if(removalIndexes.Any())
					{
						tl.Curves = RemoveElements(tl.Curves, removalIndexes, 6, -1).ToArray();
						tl.Frames = RemoveElements(tl.Frames, removalIndexes, 3, 0).ToArray();
					}
				}
				else if(type == typeof(ColorTimeline))
				{
					var tl = (ColorTimeline)t;

					if(tl.FrameCount < 3)
					{
						continue;
					}

					var removalIndexes = Enumerable.Range(1, tl.FrameCount - 2).Where(i =>
					{
						// Each frame is five floats, and all four values after the time must match
						// both neighbours.
						return
							tl.Frames[i * 5 + 1] == tl.Frames[(i - 1) * 5 + 1] && tl.Frames[i * 5 + 2] == tl.Frames[(i - 1) * 5 + 2] && tl.Frames[i * 5 + 3] == tl.Frames[(i - 1) * 5 + 3] && tl.Frames[i * 5 + 4] == tl.Frames[(i - 1) * 5 + 4] &&
							tl.Frames[i * 5 + 1] == tl.Frames[(i + 1) * 5 + 1] && tl.Frames[i * 5 + 2] == tl.Frames[(i + 1) * 5 + 2] && tl.Frames[i * 5 + 3] == tl.Frames[(i + 1) * 5 + 3] && tl.Frames[i * 5 + 4] == tl.Frames[(i + 1) * 5 + 4];
					}).ToArray();

					if(removalIndexes.Any())
					{
						tl.Curves = RemoveElements(tl.Curves, removalIndexes, 6, -1).ToArray();
						tl.Frames = RemoveElements(tl.Frames, removalIndexes, 5, 0).ToArray();
					}
				}
				else if(type == typeof(AttachmentTimeline))
				{
					var tl = (AttachmentTimeline)t;

					if(tl.FrameCount < 3)
					{
						continue;
					}

					var removalIndexes = Enumerable.Range(1, tl.FrameCount - 2).Where(i =>
					{
						// Uses string equality on the parallel name array, so two null names count
						// as equal.
						return
							tl.AttachmentNames[i] == tl.AttachmentNames[i - 1] &&
							tl.AttachmentNames[i] == tl.AttachmentNames[i + 1];
					}).ToArray();

					if(removalIndexes.Any())
					{
						tl.Frames = RemoveElements(tl.Frames, removalIndexes, 1, 0).ToArray();
						tl.AttachmentNames = RemoveElements(tl.AttachmentNames, removalIndexes, 1, 0).ToArray();
					}
				}
				else if (type == typeof(EventTimeline))
				{
				}
				else if(type == typeof(DrawOrderTimeline))
				{
				}
				else if(type == typeof(FFDTimeline))
				{
				}
			}
		}
	}

	/// <summary>
	/// Yields values in chunks of granuality items and skips a chunk when its running index matches
	/// the next remove index. removeIndexes must be ascending without duplicates, since its
	/// enumerator only advances on a match. Example: nine floats with removeIndexes {1} and
	/// granuality 3 yield floats 0–2 and 6–8. Output is lazy, which is why callers finish with
	/// ToArray.
	/// </summary>
	public static IEnumerable<T> RemoveElements<T>(IEnumerable<T> values, IEnumerable<int> removeIndexes, int granuality = 1, int indexOffset = 0)
	{
		var v = values.GetEnumerator();
		var vValid = v.MoveNext();

		var e = removeIndexes.GetEnumerator();
		var eValid = e.MoveNext();

		var index = 0 - indexOffset;

		while(vValid)
		{
			if(eValid && index == e.Current)
			{
				eValid = e.MoveNext();
				for(int i = 0; i < granuality; i++)
				{
					vValid = v.MoveNext();
				}
			}
			else
			{
				for(int i = 0; i < granuality; i++)
				{
					yield return v.Current;
					vValid = v.MoveNext();
				}
			}

			index++;
		}
	}
}
