using Microsoft.AspNetCore.Components;

namespace TempTrack.UI.Layout;

public partial class LoginLayout : LayoutComponentBase;
