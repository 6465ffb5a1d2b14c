// Stand-in for the enumerations of System.Windows.Forms.DataVisualization.Charting (WinForms MSChart, not served for
// .NET 10 here), with the real members: series and hatch styles are stored by name in the chart settings and listed
// in the chart dialogs, so every name the real control knows parses here too.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Point,
        FastPoint,
        Bubble,
        Line,
        Spline,
        StepLine,
        FastLine,
        Bar,
        StackedBar,
        StackedBar100,
        Column,
        StackedColumn,
        StackedColumn100,
        Area,
        SplineArea,
        StackedArea,
        StackedArea100,
        Pie,
        Doughnut,
        Stock,
        Candlestick,
        Range,
        SplineRange,
        RangeBar,
        RangeColumn,
        Radar,
        Polar,
        ErrorBar,
        BoxPlot,
        Renko,
        ThreeLineBreak,
        Kagi,
        PointAndFigure,
        Funnel,
        Pyramid
    }

    public enum ChartHatchStyle
    {
        None,
        BackwardDiagonal,
        Cross,
        DarkDownwardDiagonal,
        DarkHorizontal,
        DarkUpwardDiagonal,
        DarkVertical,
        DashedDownwardDiagonal,
        DashedHorizontal,
        DashedUpwardDiagonal,
        DashedVertical,
        DiagonalBrick,
        DiagonalCross,
        Divot,
        DottedDiamond,
        DottedGrid,
        ForwardDiagonal,
        Horizontal,
        HorizontalBrick,
        LargeCheckerBoard,
        LargeConfetti,
        LargeGrid,
        LightDownwardDiagonal,
        LightHorizontal,
        LightUpwardDiagonal,
        LightVertical,
        NarrowHorizontal,
        NarrowVertical,
        OutlinedDiamond,
        Percent05,
        Percent10,
        Percent20,
        Percent25,
        Percent30,
        Percent40,
        Percent50,
        Percent60,
        Percent70,
        Percent75,
        Percent80,
        Percent90,
        Plaid,
        Shingle,
        SmallCheckerBoard,
        SmallConfetti,
        SmallGrid,
        SolidDiamond,
        Sphere,
        Trellis,
        Vertical,
        Wave,
        Weave,
        WideDownwardDiagonal,
        WideUpwardDiagonal,
        ZigZag
    }

    public enum ChartValueType
    {
        Auto,
        Double,
        Single,
        Int32,
        Int64,
        UInt32,
        UInt64,
        String,
        DateTime,
        Date,
        Time,
        DateTimeOffset
    }

    public enum AxisType
    {
        Primary,
        Secondary
    }

    public enum DateTimeIntervalType
    {
        Auto,
        Number,
        Years,
        Months,
        Weeks,
        Days,
        Hours,
        Minutes,
        Seconds,
        Milliseconds,
        NotSet
    }

    public enum ChartDashStyle
    {
        NotSet,
        Dash,
        DashDot,
        DashDotDot,
        Dot,
        Solid
    }

    public enum MarkerStyle
    {
        None,
        Square,
        Circle,
        Diamond,
        Triangle,
        Cross,
        Star4,
        Star5,
        Star6,
        Star10
    }

    [Flags]
    public enum ScrollBarButtonStyles
    {
        None = 0,
        SmallScroll = 1,
        ResetZoom = 2,
        All = SmallScroll | ResetZoom
    }
}
