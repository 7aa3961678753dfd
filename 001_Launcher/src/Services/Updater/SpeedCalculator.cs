/*
 * Estimates download speed and remaining time from a sliding window of progress snapshots.
 * AddSnapshot records the bytes added and milliseconds elapsed since the previous call in two
 * parallel lists used as a ring buffer of _sampleSize slots, then recomputes the speed and
 * RemainingTime from their averages. Reset empties the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Launcher.Services.Updater
{
    public class SpeedCalculator
    {
        private double _speed;
        private long _totalReceived;
        private readonly List<int> _timeStack;
        private readonly List<long> _byteDeltaStack;
        private long _totalBytesToReceive;
        private int _sampleSize;

        private DateTime _lastProgressChange = DateTime.Now;

        private int _counter;

        /// <summary>
        /// Average bytes per millisecond, numerically equal to kilobytes (1,000 bytes) per second.
        /// </summary>
        public double SpeedKBs { get => _speed; }

        /// <summary>
        /// KB/s × 8 / 1,000 gives megabits per second; 40 KB/s yields 0.32.
        /// </summary>
        public double SpeedMbs { get => SpeedKBs / 125.0; }

        public double SpeedMBs { get => SpeedKBs / 1000.0; }

        public double RemainingTime { get; private set; }


        public SpeedCalculator() : this(50) { }

        public SpeedCalculator(int sampleSize)
        {
            // A negative size is used as its absolute value.
            _sampleSize = Math.Abs(sampleSize);
            _timeStack = new List<int>();
            _byteDeltaStack = new List<long>();
        }

        public void Reset()
        {
            _counter = 0;
            _timeStack.Clear();
            _byteDeltaStack.Clear();
        }

        public void AddSnapshot(long totalBytesReceived, long totalBytesToReceive)
        {
            _totalBytesToReceive = totalBytesToReceive;
            long byteDelta;

            // While _totalReceived is zero, the whole reported total counts as the delta.
            if (_totalReceived == 0)
            {
                _totalReceived = totalBytesReceived;
                byteDelta = totalBytesReceived;
            }
            else
            {
                byteDelta = totalBytesReceived - _totalReceived;
            }

            // The lists grow one slot per call until full; then position wraps and overwrites the
            // oldest slot, e.g. the 51st snapshot with size 50 goes to slot 0.
            if (_counter < _sampleSize)
            {
                _timeStack.Add(0);
                _byteDeltaStack.Add(0);
            }

            int position = _counter++ % _sampleSize;
            // Time since the previous snapshot, or since construction for the first.
            _timeStack[position] = (int)DateTime.Now.Subtract(_lastProgressChange).TotalMilliseconds;
            _byteDeltaStack[position] = byteDelta;

            double timeAvg = _timeStack.Average();
            double byteCountAvg = _byteDeltaStack.Average();
            _speed = byteCountAvg / timeAvg;

            // e.g. averages of 4,000 bytes per 100 ms with 100,000 bytes left: 25 snapshots × 100
            // ms = 2,500 ms, so RemainingTime is 2.5 seconds.
            double snapshotsRemaining = (double)(_totalBytesToReceive - totalBytesReceived) / byteCountAvg;
            double remainingMilliseconds = timeAvg * snapshotsRemaining;
            RemainingTime = remainingMilliseconds / 1000.0;

            _totalReceived = totalBytesReceived;
            _lastProgressChange = DateTime.Now;
        }
    }
}
