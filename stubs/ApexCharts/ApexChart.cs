// Stand-in for the Blazor-ApexCharts package, which no registry here serves: only the types and
// members that the device details page uses. It draws its title and, as plain SVG, one mark per
// item of each series, scaled to the items' range.
using System.Globalization;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace ApexCharts;

public class ApexChart<TItem> : ComponentBase
{
    private const int Width = 300, Height = 160, Margin = 8;
    private static readonly string[] Colors = ["#3f51b5", "#03a9f4", "#4caf50"];
    private readonly List<ApexSeriesBase<TItem>> _series = [];

    [Parameter] public string? Title { get; set; }
    [Parameter] public XAxisType? XAxisType { get; set; }
    /// <summary>
    /// Options are never read in this stub, while the package applies them to the chart it draws.
    /// </summary>
    [Parameter] public ApexChartOptions<TItem>? Options { get; set; }
    [Parameter] public EventCallback OnRendered { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "apex-chart");
        builder.AddMarkupContent(2, $"<div class=\"apex-chart-title\">{WebUtility.HtmlEncode(Title)}</div>");
        builder.OpenComponent<CascadingValue<ApexChart<TItem>>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.AddMarkupContent(7, Draw());
        builder.CloseElement();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The series register while the first render runs, so they are drawn by a second one.
            StateHasChanged();
            await OnRendered.InvokeAsync();
        }
    }

    /// <summary>
    /// Both arguments are ignored here, and the chart only redraws.
    /// </summary>
    public Task ResetSeriesAsync(bool keepZoom, bool animate) => InvokeAsync(StateHasChanged);

    internal void Add(ApexSeriesBase<TItem> series) => _series.Add(series);

    internal void Remove(ApexSeriesBase<TItem> series) => _series.Remove(series);

    internal void Redraw() => InvokeAsync(StateHasChanged);

    private string Draw()
    {
        var points = _series.SelectMany(s => s.Points).ToList();
        var svg = new StringBuilder($"<svg class=\"apex-chart-plot\" viewBox=\"0 0 {Width} {Height}\" width=\"100%\">");
        if (points.Count > 0)
        {
            var categories = points.Select(p => p.X).Distinct().ToList();
            double XOf(object x) => XAxisType == ApexCharts.XAxisType.Datetime
                ? Convert.ToDateTime(x, CultureInfo.InvariantCulture).Ticks
                : categories.IndexOf(x);

            var minX = points.Min(p => XOf(p.X));
            var maxX = points.Max(p => XOf(p.X));
            var minY = points.Min(p => p.Low);
            var maxY = points.Max(p => p.High);
            double Scale(double value, double min, double max, int size) =>
                max == min ? size / 2.0 : Margin + (value - min) / (max - min) * (size - 2 * Margin);

            for (var i = 0; i < _series.Count; i++)
            {
                svg.Append($"<g class=\"apex-series\" fill=\"{Colors[i % Colors.Length]}\" stroke=\"{Colors[i % Colors.Length]}\">");
                foreach (var point in _series[i].Points)
                {
                    var x = Scale(XOf(point.X), minX, maxX, Width);
                    var low = Height - Scale((double)point.Low, (double)minY, (double)maxY, Height);
                    var high = Height - Scale((double)point.High, (double)minY, (double)maxY, Height);
                    var label = WebUtility.HtmlEncode($"{point.X}: {point.Low}" + (point.Low == point.High ? "" : $" - {point.High}"));
                    svg.Append(FormattableString.Invariant(
                        $"<rect class=\"apex-mark\" x=\"{x - 2:0.##}\" y=\"{high - 2:0.##}\" width=\"4\" height=\"{low - high + 4:0.##}\" rx=\"2\"><title>{label}</title></rect>"));
                }
                svg.Append("</g>");
            }
        }

        return svg.Append("</svg>").ToString();
    }
}

public record SeriesPoint(object X, decimal Low, decimal High);

public abstract class ApexSeriesBase<TItem> : ComponentBase, IDisposable
{
    [CascadingParameter] public ApexChart<TItem> Chart { get; set; } = default!;
    [Parameter] public string? Name { get; set; }
    [Parameter] public IEnumerable<TItem>? Items { get; set; }

    internal IReadOnlyList<SeriesPoint> Points { get; private set; } = [];

    protected abstract IEnumerable<SeriesPoint> ToPoints(IEnumerable<TItem> items);

    protected override void OnInitialized() => Chart.Add(this);

    protected override void OnParametersSet()
    {
        var points = ToPoints(Items ?? []).ToList();
        if (!points.SequenceEqual(Points))
        {
            Points = points;
            Chart.Redraw();
        }
    }

    public void Dispose() => Chart.Remove(this);
}

public class ApexPointSeries<TItem> : ApexSeriesBase<TItem>
{
    /// <summary>
    /// SeriesType is ignored in this stub, and every series gets the same marks, while the package
    /// draws by the given type.
    /// </summary>
    [Parameter] public SeriesType SeriesType { get; set; }
    [Parameter] public Func<TItem, object> XValue { get; set; } = default!;
    [Parameter] public Func<TItem, decimal?> YValue { get; set; } = default!;

    protected override IEnumerable<SeriesPoint> ToPoints(IEnumerable<TItem> items) =>
        from item in items
        let y = YValue(item)
        where y.HasValue
        select new SeriesPoint(XValue(item), y.Value, y.Value);
}

public class ApexRangeSeries<TItem> : ApexSeriesBase<TItem>
{
    [Parameter] public Func<TItem, object> XValue { get; set; } = default!;
    [Parameter] public Func<TItem, decimal> YMinValue { get; set; } = default!;
    [Parameter] public Func<TItem, decimal> YMaxValue { get; set; } = default!;

    protected override IEnumerable<SeriesPoint> ToPoints(IEnumerable<TItem> items) =>
        items.Select(item => new SeriesPoint(XValue(item), YMinValue(item), YMaxValue(item)));
}
