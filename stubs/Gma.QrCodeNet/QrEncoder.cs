// Stand-in for Gma.QrCodeNet.Encoding (QR encoder; the library is not served by any registry):
// QrEncoder.Encode gives a QrCode whose Matrix holds the dark/light modules without quiet zone.
// The symbol itself is computed by the QRCoder package.
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H,
    }

    /// <summary>Square module matrix: this[x, y] is true for a dark module.</summary>
    public partial class BitMatrix
    {
        private readonly bool[,] modules;

        public BitMatrix(int width) { modules = new bool[width, width]; }

        public int Width => modules.GetLength(0);
        public int Height => modules.GetLength(1);

        public bool this[int x, int y]
        {
            get => modules[x, y];
            set => modules[x, y] = value;
        }
    }

    public partial class QrCode
    {
        public QrCode(BitMatrix matrix) { Matrix = matrix; }
        public BitMatrix Matrix { get; }
    }

    public partial class QrEncoder
    {
        private readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel) { level = errorCorrectionLevel; }

        private static QRCodeGenerator.ECCLevel EccOf(ErrorCorrectionLevel level)
        {
            switch (level)
            {
                case ErrorCorrectionLevel.M: return QRCodeGenerator.ECCLevel.M;
                case ErrorCorrectionLevel.Q: return QRCodeGenerator.ECCLevel.Q;
                case ErrorCorrectionLevel.H: return QRCodeGenerator.ECCLevel.H;
                default: return QRCodeGenerator.ECCLevel.L;
            }
        }

        public QrCode Encode(string content)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content ?? "", EccOf(level)))
            {
                // QRCoder's matrix carries a quiet zone of 4 modules on each side; it is left out here.
                const int quiet = 4;
                int width = data.ModuleMatrix.Count - 2 * quiet;
                BitMatrix matrix = new BitMatrix(width);
                for (int y = 0; y < width; y++)
                    for (int x = 0; x < width; x++)
                        matrix[x, y] = data.ModuleMatrix[y + quiet][x + quiet];
                return new QrCode(matrix);
            }
        }
    }
}
