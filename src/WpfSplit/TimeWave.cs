/*
 * Holds one envelope point, the highest and lowest values of a sampled frame clamped around zero
 * and the stream time it was read at, built by getAllFrames and scanned by getSplitPositions.
 */
using NAudio.Wave;
using System;

namespace WpfSplit
{
    class TimeWave
    {
        private float maxValue;

        public float MaxValue
        {
            get { return maxValue; }
            set { maxValue = value; }
        }
        private float minValue;

        public float MinValue
        {
            get { return minValue; }
            set { minValue = value; }
        }

        private TimeSpan timeSpan;

        public TimeSpan TimeSpan
        {
            get { return timeSpan; }
            set { timeSpan = value; }
        }
    }
}
