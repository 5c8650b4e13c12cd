// Stand-in for the Blazor-ApexCharts option classes: only the members the device details page sets.
namespace ApexCharts;

public enum XAxisType { Category, Datetime }

public enum SeriesType { Bubble }

public enum PaletteType { Palette2 }

public enum Curve { Smooth }

public class ApexChartOptions<TItem>
{
    public Chart? Chart { get; set; }
    public Theme? Theme { get; set; }
    public Stroke? Stroke { get; set; }
    public Annotations? Annotations { get; set; }
    public Tooltip? Tooltip { get; set; }
}

public class Chart
{
    public string? FontFamily { get; set; }
}

public class Theme
{
    public PaletteType? Palette { get; set; }
}

public class Stroke
{
    public Curve? Curve { get; set; }
}

public class Annotations
{
    public List<AnnotationsYAxis>? Yaxis { get; set; }
}

public class AnnotationsYAxis
{
    public decimal? Y { get; set; }
    public decimal? Y2 { get; set; }
}

public class Tooltip
{
    public TooltipX? X { get; set; }
}

public class TooltipX
{
    public string? Format { get; set; }
}
