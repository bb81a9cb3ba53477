/*
 * Wraps one OptimizedFormatData, created empty, as the grid output.
 */
namespace CadModelLib.CadModel.Axis
{
    internal class AxisGridOutput
    {
        public OptimizedFormatData OptimizedFormat { get; set; } = new OptimizedFormatData();
    }
}
