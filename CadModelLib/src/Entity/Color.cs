/*
 * Holds a colour as three separate integer channels, red, green and blue, each a plain read-write
 * value. The setters store any int without clamping, so 300 or -1 is kept as given. The class has
 * no JSON attributes, so with default Newtonsoft settings it is written under the names "R", "G"
 * and "B".
 */
namespace CadModelLib.CadModel.Entity
{
    public class Color
    {
        /// <summary>
        /// 颜色R
        /// </summary>
        private int _r;

        /// <summary>
        /// 颜色G
        /// </summary>
        private int _g;

        /// <summary>
        /// 颜色B
        /// </summary>
        private int _b;

        /// <summary>
        /// 颜色R
        /// </summary>
        public int R
        {
            get
            {
                return _r;
            }
            set
            {
                _r = value;
            }
        }

        /// <summary>
        /// 颜色G
        /// </summary>
        public int G
        {
            get
            {
                return _g;
            }
            set
            {
                _g = value;
            }
        }

        /// <summary>
        /// 颜色B
        /// </summary>
        public int B
        {
            get
            {
                return _b;
            }
            set
            {
                _b = value;
            }
        }
    }
}
