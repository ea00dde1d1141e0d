/*
 * Stretches audio in time by writing each chunk of sampleSize bytes loopCount times in a row,
 * keeping the chunks in their original order.
 */
using System.Collections.Generic;

namespace TALBEREL
{
	public class SoundFilters
	{
		static public byte[] TimeStretch(byte[] buffer, int loopCount, int sampleSize)
		{
			List<byte> tempByteList = new List<byte>();
			tempByteList.AddRange(buffer);

			List<byte> returnList = new List<byte>();

			for (int i = 0; i < tempByteList.Count; i += sampleSize)
			{
				// The last chunk may be shorter: 10 bytes with sampleSize 4 gives chunks of 4, 4
				// and 2, so loopCount 2 returns 20 bytes.
				int actualSampleSize = System.Math.Min(sampleSize, tempByteList.Count - i);
				for (int loops = 0; loops < loopCount; loops++)
				{
					returnList.AddRange(tempByteList.GetRange(i, actualSampleSize));
				}
			}

			return returnList.ToArray();
		}
	}
}
