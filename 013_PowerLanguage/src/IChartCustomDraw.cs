// PowerLanguage API types that this project's files name and no file defined, written here from
// their callers: ChartCustomDrawRegistrator implements IChartCustomDrawRegistrator and calls
// IChartCustomDrawer.Draw; DrawContext carries the IDrawDataEnviroment.
namespace PowerLanguage
{
    /// <summary>
    /// Given by the host for a chart; a plug-in registers its drawers on it.
    /// </summary>
    public interface IChartCustomDrawRegistrator
    {
        void Register(IChartCustomDrawer drawer);
        void Unregister(IChartCustomDrawer drawer);
        void ReDraw();
        IDrawDataEnviroment Environment { get; }
    }

    /// <summary>
    /// Paints on a chart in each draw phase.
    /// </summary>
    public interface IChartCustomDrawer
    {
        void Draw(DrawContext context, EDrawPhases phase);
    }

    /// <summary>
    /// The chart data environment of a draw. No file reads a member.
    /// </summary>
    public interface IDrawDataEnviroment
    {
    }
}
