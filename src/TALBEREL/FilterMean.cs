/*
 * Smooths a stream of samples with a moving mean over a fixed-size ring buffer, for doubles or
 * ints as chosen at construction. The first call seeds every slot with its input, and later calls
 * overwrite one slot cyclically and return the buffer's average.
 */
using System;
using System.Linq;

namespace TALBEREL
{
    public class FilterMean
    {
        public enum VariableTypeEnum
        {
            Double,
            Int
        }

        private int _lastPos;
        private int _size;
        private double _lastDouble;
        private int _lastInt;
        private double[] _arrayDouble;
        private int[] _arrayInt;
        private VariableTypeEnum _type;

        /// <summary>
        /// Set only from the second filter call on, so it reads 0 until then.
        /// </summary>
        public double LastDouble { get { return _lastDouble; } }
        public int LastInt { get { return _lastInt; } }
        public FilterMean(int size, VariableTypeEnum type)
        {
            if(size <= 1)
                throw new Exception("Mean Filter must have a size >= 2");

            _type = type;
            _arrayDouble = new double[size];
            _arrayInt = new int[size];
            _size = size;
            _lastPos = -1;
        }

        public double FilterDouble(double inVal)
        {
            if (_type != VariableTypeEnum.Double)
                throw new Exception("This Mean Filter instance is not Double");
            // The first sample fills every slot so the mean starts at that value; e.g. size 3,
            // input 6 gives [6,6,6], then input 9 writes slot 2 for mean 7.
            if(_lastPos == -1)
            {
                for(int a = 0; a < _size;a++)
                {
                    _arrayDouble[a]= inVal;
                }
                _lastPos = 1;

                return inVal;
            }

            _lastPos++;
            if (_lastPos == _size)
                _lastPos = 0;

            _arrayDouble[_lastPos] = inVal;

            _lastDouble = _arrayDouble.Sum() / _size;

            return _lastDouble;
        }

        public int FilterInt(int inVal)
        {
            if (_type != VariableTypeEnum.Int)
                throw new Exception("This Mean Filter instance is not Int");
            if (_lastPos == -1)
            {
                for (int a = 0; a < _size; a++)
                {
                    _arrayInt[a] = inVal;
                }
                _lastPos = 1;

                return inVal;
            }

            _lastPos++;
            if (_lastPos == _size)
                _lastPos = 0;

            _arrayInt[_lastPos] = inVal;

            // Integer division truncates, e.g. sum 7 over size 2 gives 3; Sum throws
            // OverflowException if the total leaves int range.
            _lastInt = _arrayInt.Sum() / _size;

            return _lastInt;
        }
    }
}
