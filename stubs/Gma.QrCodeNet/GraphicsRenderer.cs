// Stand-in for Gma.QrCodeNet.Encoding.Windows.Render (the QR library's GDI+ renderer; the library is
// not served by any registry): draws a module matrix with a fixed module size and a quiet zone.
using System.Drawing;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4,
    }

    public partial struct DrawingSize
    {
        public DrawingSize(int codeWidth, int moduleSize) { CodeWidth = codeWidth; ModuleSize = moduleSize; }
        /// <summary>Width in pixels of the code with its quiet zone.</summary>
        public int CodeWidth { get; }
        public int ModuleSize { get; }
    }

    public partial class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        public int ModuleSize { get; }
        public QuietZoneModules QuietZoneModules { get; }

        public DrawingSize GetSize(int matrixWidth) =>
            new DrawingSize((matrixWidth + 2 * (int)QuietZoneModules) * ModuleSize, ModuleSize);
    }

    public partial class GraphicsRenderer
    {
        private readonly Brush darkBrush;
        private readonly Brush lightBrush;

        public GraphicsRenderer(FixedModuleSize sizeCalculator, Brush darkBrush, Brush lightBrush)
        {
            SizeCalculator = sizeCalculator;
            this.darkBrush = darkBrush;
            this.lightBrush = lightBrush;
        }

        public FixedModuleSize SizeCalculator { get; }

        /// <summary>Draws the code (light background with the quiet zone, dark modules) at offset.</summary>
        public void Draw(Graphics graphics, BitMatrix matrix, Point offset)
        {
            int size = SizeCalculator.ModuleSize;
            int quiet = (int)SizeCalculator.QuietZoneModules * size;
            int total = SizeCalculator.GetSize(matrix.Width).CodeWidth;
            graphics.FillRectangle(lightBrush, offset.X, offset.Y, total, total);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y])
                        graphics.FillRectangle(darkBrush, offset.X + quiet + x * size, offset.Y + quiet + y * size, size, size);
        }
    }
}
