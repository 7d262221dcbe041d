/*
 * A Windows Forms tool that polls the first XInput controller, draws a live diagram of it, and
 * lets the user pick any control to read a short description and set a stick deadzone kept in a
 * JSON settings file. ControllerSetup builds the form and loads the settings, then a 20 ms timer
 * calls Poll. When the packet number changes, Poll hands the new Pad to GamepadView.UpdatePad,
 * which selects the first newly pressed button and repaints. GamepadView raises Selected for
 * clicks, arrow keys and pad presses, and the form shows that control's description in the bottom
 * bar. Changing the deadzone redraws the view and rewrites the settings file at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Windows.Forms;

/// <summary>
/// Field order and sizes follow XInput's XINPUT_GAMEPAD layout, so XInputGetState can fill the
/// struct directly; reordering or resizing fields breaks that marshaling.
/// </summary>
internal struct Pad { public ushort buttons; public byte lt, rt; public short lx, ly, rx, ry; }
/// <summary>
/// Mirrors XINPUT_STATE: the packet counter comes before the gamepad data.
/// </summary>
internal struct State { public uint packet; public Pad pad; }

/// <summary>
/// Draws in a fixed 600 x 350 design space, scaled to fit and centred. One selection name is shared
/// by mouse, keyboard and pad input.
/// </summary>
internal class GamepadView:Control {
    public event Action<string> Selected; string selection="";
    /// <summary>
    /// OnPaint sets scale, ox and oy, and OnMouseDown reuses them to map clicks back to design
    /// space. pad keeps the last state so UpdatePad can detect new presses.
    /// </summary>
    public bool Connected; public float Deadzone; float scale=1; Pad pad; float ox,oy;
    /// <summary>
    /// Rect is in design units and is also the click target for round hits. Mask is the button bit;
    /// it is 0 for the triggers, which are analog only.
    /// </summary>
    class Hit { public string Name; public RectangleF Rect; public int Mask; public bool Round;
      public Hit(string n,float x,float y,float w,float h,int m,bool r){Name=n;Rect=new RectangleF(x,y,w,h);Mask=m;Round=r;}}
    /// <summary>
    /// List order sets the arrow-key cycle and which hit wins when several are pressed at once.
    /// </summary>
    List<Hit> hits=new List<Hit>{
      new Hit("LT",85,15,95,30,0x00,false), new Hit("RT",420,15,95,30,0x00,false),
      new Hit("LB",70,57,125,30,0x100,false), new Hit("RB",405,57,125,30,0x200,false),
      new Hit("Left stick",105,113,76,76,0x40,true), new Hit("Right stick",348,214,76,76,0x80,true),
      new Hit("D-pad up",218,212,32,30,0x01,false), new Hit("D-pad down",218,268,32,30,0x02,false),
      new Hit("D-pad left",190,240,30,30,0x04,false), new Hit("D-pad right",248,240,30,30,0x08,false),
      new Hit("Y",445,103,38,38,0x8000,true), new Hit("X",407,141,38,38,0x4000,true),
      new Hit("B",483,141,38,38,0x2000,true), new Hit("A",445,179,38,38,0x1000,true),
      new Hit("Back",242,149,52,25,0x20,false), new Hit("Start",306,149,52,25,0x10,false)};
    public GamepadView(){SetStyle(ControlStyles.UserPaint|ControlStyles.ResizeRedraw|ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer,true);
      Cursor=Cursors.Hand; TabStop=true; AccessibleName="Live gamepad preview";}
    /// <summary>
    /// pressed keeps only bits that are set now but were clear before. Example: A held (0x1000),
    /// then B added (0x3000), gives pressed 0x2000, so B is selected. A held button is not selected
    /// again.
    /// </summary>
    public void UpdatePad(Pad value){ushort pressed=(ushort)(value.buttons & ~pad.buttons); pad=value;
      foreach(Hit h in hits) if(h.Mask!=0 && (pressed&h.Mask)!=0){Choose(h.Name); break;} Invalidate();}
    /// <summary>
    /// Runs even when the name is unchanged, so Selected fires again for a repeated pick.
    /// </summary>
    void Choose(string n){selection=n; if(Selected!=null)Selected(n); Invalidate();}
    // Without this, Windows Forms takes Left and Right for moving focus and OnKeyDown never sees them.
    protected override bool IsInputKey(Keys k){return k==Keys.Left||k==Keys.Right||base.IsInputKey(k);}
    /// <summary>
    /// Any name not listed, such as LB, the D-pad or the face buttons, gets the digital-input text.
    /// </summary>
    public static string Description(string name){switch(name){
    case "Left stick": return "Analog X / Y travel. Click stick: L3.";
    case "Right stick": return "Analog X / Y travel. Click stick: R3.";
    case "LT": case "RT": return "Analog trigger: 0 - 255. Squeeze to check its full range.";
    case "Back": return "View / Select button. Identified here; no binding changes applied.";
    case "Start": return "Menu / Start button. Tap pauses; hold cycles camera when enabled.";
    default: return "Digital input. Press to test; green confirms input is received.";}}
    protected override void OnMouseDown(MouseEventArgs e){base.OnMouseDown(e);
      // Reverses OnPaint's transform. Example: at 1200 x 350, scale = min(2, 1) = 1 and ox = 300,
      // so a click at x = 385 maps to 85, inside LT.
      PointF p=new PointF((e.X-ox)/scale,(e.Y-oy)/scale);
      foreach(Hit h in hits) if(h.Rect.Contains(p)){Choose(h.Name);break;}}
    protected override void OnKeyDown(KeyEventArgs e){base.OnKeyDown(e);
      // With nothing selected, FindIndex gives -1, and Right steps to (-1 + 1 + 16) % 16 = 0.
      // Adding Count - 1 is a wrapped step back, so Left from index 0 reaches 15.
      if(e.KeyCode==Keys.Right||e.KeyCode==Keys.Left){int i=hits.FindIndex(h=>h.Name==selection);
      i=(i+(e.KeyCode==Keys.Right?1:hits.Count-1)+hits.Count)%hits.Count;Choose(hits[i].Name);e.Handled=true;}}
    protected override void OnPaint(PaintEventArgs e){base.OnPaint(e);Graphics g=e.Graphics;g.SmoothingMode=SmoothingMode.AntiAlias;
      // Keeps the aspect ratio. Example: 760 x 384 gives scale min(1.267, 1.097) = 1.097, ox ≈
      // 50.9 and oy = 0. A zero-sized control draws nothing.
      scale=Math.Min(Width/600f,Height/350f); if(scale<=0)return; ox=(Width-600*scale)/2; oy=(Height-350*scale)/2;
      g.TranslateTransform(ox,oy); g.ScaleTransform(scale,scale);
      using(Pen grid=new Pen(Color.FromArgb(41,35,6))){for(int x=0;x<600;x+=30)g.DrawLine(grid,x,0,x,350);for(int y=0;y<350;y+=30)g.DrawLine(grid,0,y,600,y);}
      using(Pen box=new Pen(Color.FromArgb(149,125,19),1.3f), bracket=new Pen(Color.FromArgb(78,66,11),1)){g.DrawRectangle(box,12,8,576,332);g.DrawRectangle(bracket,208,104,184,141);g.DrawLine(bracket,12,8,208,104);g.DrawLine(bracket,588,8,392,104);g.DrawLine(bracket,12,340,208,245);g.DrawLine(bracket,588,340,392,245);g.DrawLine(bracket,300,8,300,104);g.DrawLine(bracket,300,245,300,340);}
      // Outline points joined by a closed cardinal curve with tension 0.16.
      PointF[] body=new[]{new PointF(103,94),new PointF(202,84),new PointF(247,104),new PointF(353,104),new PointF(398,84),new PointF(497,94),new PointF(537,149),new PointF(564,304),new PointF(531,328),new PointF(485,310),new PointF(428,269),new PointF(172,269),new PointF(115,310),new PointF(69,328),new PointF(36,304),new PointF(63,149)};
      using(GraphicsPath path=new GraphicsPath()){path.AddClosedCurve(body,.16f);using(SolidBrush f=new SolidBrush(Color.FromArgb(12,12,3)))g.FillPath(f,path);using(Pen p=new Pen(Color.FromArgb(236,204,38),2))g.DrawPath(p,path);}
      using(Font label=new Font("Segoe UI",11,FontStyle.Bold), small=new Font("Consolas",9))using(StringFormat format=new StringFormat{Alignment=StringAlignment.Center,LineAlignment=StringAlignment.Center}){
      // A hit is lit only while connected. Triggers count as pressed above 30 of 255. For colour,
      // pressed green beats selected red, which beats the default gold.
      foreach(Hit h in hits){bool hot=Connected&&((h.Mask!=0&&(pad.buttons&h.Mask)!=0)||(h.Name=="LT"&&pad.lt>30)||(h.Name=="RT"&&pad.rt>30));Color c=hot?Color.FromArgb(102,231,82):(selection==h.Name?Color.FromArgb(243,75,48):Color.FromArgb(214,184,37));
      using(SolidBrush fill=new SolidBrush(hot?Color.FromArgb(16,62,13):Color.FromArgb(7,8,2))) using(Pen pen=new Pen(c,selection==h.Name?3:1.5f)){if(h.Round){g.FillEllipse(fill,h.Rect);g.DrawEllipse(pen,h.Rect);}else{g.FillRectangle(fill,h.Rect);g.DrawRectangle(pen,h.Rect.X,h.Rect.Y,h.Rect.Width,h.Rect.Height);}}
      // Axes divided by 32768 fall in -1..1. Y is subtracted because screen y grows downward. The
      // ring radius is Deadzone × 32, so 0.24 draws a 7.68-unit ring, and the knob moves at most
      // 24 units from centre (38 is half of 76).
      if(h.Name.Contains("stick")){bool left=h.Name=="Left stick"; float vx=(left?pad.lx:pad.rx)/32768f, vy=(left?pad.ly:pad.ry)/32768f; float cx=h.Rect.X+38,cy=h.Rect.Y+38; using(Pen dz=new Pen(Color.FromArgb(132,69,24),1))g.DrawEllipse(dz,cx-Deadzone*32,cy-Deadzone*32,Deadzone*64,Deadzone*64); using(SolidBrush knob=new SolidBrush(c))g.FillEllipse(knob,cx+vx*24-12,cy-vy*24-12,24,24);using(SolidBrush sub=new SolidBrush(Color.FromArgb(170,148,41)))g.DrawString(left?"L3":"R3",small,sub,new RectangleF(h.Rect.X,h.Rect.Bottom+3,76,20),format);}else{string caption=h.Name.Replace("D-pad ","");if(caption=="Back")caption="VIEW";if(caption=="Start")caption="MENU";if(caption=="up")caption="↑";if(caption=="down")caption="↓";if(caption=="left")caption="←";if(caption=="right")caption="→";using(SolidBrush text=new SolidBrush(c))g.DrawString(caption,h.Name=="Back"||h.Name=="Start"?small:label,text,h.Rect,format);}
      // Bar width scales with the trigger value: 255 fills all 95 units, 0 draws nothing.
      if(h.Name=="LT"||h.Name=="RT"){float v=(h.Name=="LT"?pad.lt:pad.rt)/255f;using(SolidBrush analog=new SolidBrush(Color.FromArgb(102,231,82)))g.FillRectangle(analog,h.Rect.X,h.Rect.Bottom+3,h.Rect.Width*v,4);}}
      using(Pen fotg=new Pen(Color.FromArgb(226,72,45),1.5f))using(SolidBrush text=new SolidBrush(Color.FromArgb(102,231,82))){g.DrawEllipse(fotg,286,192,28,28);g.DrawLine(fotg,300,185,300,227);g.DrawLine(fotg,279,206,321,206);g.DrawString("FOTG",small,text,new RectangleF(264,225,72,18),format);}}
    }
}
/// <summary>
/// Header banner designed 86 units high and scaled to the control's height. The logo is loaded once
/// from Assets only if the file exists, and it is disposed with the control.
/// </summary>
internal sealed class TargetingTitle : Control {
    static readonly Color Gold = Color.FromArgb(247, 219, 49), Red = Color.FromArgb(239, 73, 48), Green = Color.FromArgb(111, 224, 91);
    readonly Image logo;
    public TargetingTitle() { SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        BackColor = Color.Black;
        string logoPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "FlightControl.png");
        if (File.Exists(logoPath)) logo = Image.FromFile(logoPath);
    }
    protected override void Dispose(bool disposing) { if (disposing && logo != null) logo.Dispose(); base.Dispose(disposing); }
    protected override void OnPaint(PaintEventArgs e) {
        base.OnPaint(e); Graphics g = e.Graphics; g.Clear(Color.Black); g.SmoothingMode = SmoothingMode.AntiAlias;
        // Scale never drops below 0.5. Width is taken in design units, so the right-hand panel
        // follows the control's width.
        float scale = Math.Max(.5f, Height / 86f); g.ScaleTransform(scale, scale); float width = Width / scale;
        using (Pen line = new Pen(Color.FromArgb(103, 87, 20))) using (Pen gold = new Pen(Gold, 1.6f))
        using (Pen red = new Pen(Red, 1.5f)) using (SolidBrush green = new SolidBrush(Green)) using (SolidBrush text = new SolidBrush(Gold)) {
            using (Font title = new Font("Consolas", 24, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Font small = new Font("Consolas", 10, FontStyle.Regular, GraphicsUnit.Pixel)) {
                // Trims 8% from each edge of the source image, then draws it into a 78 x 78 box.
                if (logo != null) { float cut = logo.Width * .08f; g.DrawImage(logo, new RectangleF(0, 1, 78, 78), new RectangleF(cut, cut, logo.Width - 2 * cut, logo.Height - 2 * cut), GraphicsUnit.Pixel); }
                g.DrawString("FLIGHT CONTROL", title, text, 84, 13); g.DrawString("TARGETING COMPUTER  /  HANDHELD CONFIGURATION", small, green, 86, 48);
                // The panel ends 11 units from the right, is at most 195 wide and never starts
                // left of 395. Example: a design width of 760 gives 554..749. A width of 530 gives
                // 395..519, only 124 wide, so the panel is skipped.
                float right = width - 11, start = Math.Max(395, right - 195);
                if (right - start > 130) {
                    g.DrawRectangle(gold, start, 8, right - start, 54);
                    g.DrawRectangle(line, start + 56, 21, right - start - 112, 27);
                    g.DrawLine(gold, start, 8, start + 56, 21); g.DrawLine(gold, right, 8, right - 56, 21);
                    g.DrawLine(gold, start, 62, start + 56, 48); g.DrawLine(gold, right, 62, right - 56, 48);
                    g.DrawLine(line, start, 35, right, 35);
                    float emblem = (start + right) / 2;
                    g.DrawEllipse(red, emblem - 9, 26, 18, 18); g.DrawLine(red, emblem, 19, emblem, 51);
                    g.DrawString("S H I E L D   5", small, green, start + 36, 68);
                }
            }
        }
    }
}
/// <summary>
/// Adds a Paint handler that draws a border and two corner brackets. GamepadView raises Paint from
/// base.OnPaint before setting its transform, so the frame is in control pixels and is drawn under
/// the diagram.
/// </summary>
internal static class TargetingFrame {
    public static void Apply(Control control) { control.Paint += delegate(object sender, PaintEventArgs e) {
        Graphics g = e.Graphics; Rectangle rect = control.ClientRectangle; rect.Inflate(-1, -1);
        if (rect.Width < 8 || rect.Height < 8) return;
        using (Pen line = new Pen(Color.FromArgb(125, 105, 24))) using (Pen bracket = new Pen(Color.FromArgb(246, 211, 49), 2)) {
            // Bracket length is min(17, shorter side / 8). Inflating by -1 keeps the 1 px lines
            // inside the client area.
            g.DrawRectangle(line, rect); int c = Math.Min(17, Math.Min(rect.Width, rect.Height) / 8);
            g.DrawLine(bracket, rect.Left, rect.Top, rect.Left + c, rect.Top); g.DrawLine(bracket, rect.Left, rect.Top, rect.Left, rect.Top + c);
            g.DrawLine(bracket, rect.Right, rect.Bottom, rect.Right - c, rect.Bottom); g.DrawLine(bracket, rect.Right, rect.Bottom, rect.Right, rect.Bottom - c);
        }
    }; }
}
internal class ControllerSetup:Form {
    /// <summary>
    /// Returns 0 on success; out State receives the packet number and pad.
    /// </summary>
    [DllImport("xinput1_4.dll")] static extern int XInputGetState(int index,out State state);
    internal readonly GamepadView view=new GamepadView{Dock=DockStyle.Fill};
    internal readonly Label info=new Label{Dock=DockStyle.Fill,TextAlign=ContentAlignment.MiddleLeft};
    /// <summary>
    /// Minimum stays at the NumericUpDown default of 0, so values run 0 to 0.9.
    /// </summary>
    internal readonly NumericUpDown deadzone=new NumericUpDown{Dock=DockStyle.Right,Width=60,Maximum=.9m,Increment=.01m,DecimalPlaces=2};
    // settings.json is the bridge's, in the mod folder one up from this exe. 0.24 is XInput's left-stick deadzone, 7849 of 32768.
    readonly string settingsPath=Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"..","settings.json"); readonly Dictionary<string,object> settings; uint packet;
    public ControllerSetup(){Text="Flight Control";ClientSize=new Size(760,500);BackColor=Color.Black;ForeColor=Color.FromArgb(247,219,49);
      JavaScriptSerializer json=new JavaScriptSerializer();
      // Keys other than Deadzone are kept in the dictionary and written back unchanged on save.
      settings=File.Exists(settingsPath)?json.Deserialize<Dictionary<string,object>>(File.ReadAllText(settingsPath)):new Dictionary<string,object>{{"Deadzone",.24m}};
      // Set before ValueChanged is attached, so loading does not rewrite the file.
      deadzone.Value=Convert.ToDecimal(settings["Deadzone"]); view.Deadzone=(float)deadzone.Value;
      // Every step of the control rewrites the whole file synchronously.
      deadzone.ValueChanged+=delegate{view.Deadzone=(float)deadzone.Value;view.Invalidate();settings["Deadzone"]=deadzone.Value;File.WriteAllText(settingsPath,json.Serialize(settings));};
      view.Selected+=n=>info.Text=n+": "+GamepadView.Description(n); TargetingFrame.Apply(view);
      Panel bar=new Panel{Dock=DockStyle.Bottom,Height=30}; bar.Controls.AddRange(new Control[]{info,new Label{Text="Deadzone",Dock=DockStyle.Right,Width=70,TextAlign=ContentAlignment.MiddleRight},deadzone});
      // Windows Forms docks the last-added control first. So the title takes the top, the bar
      // takes the bottom, and view, at index 0, fills what remains.
      Controls.AddRange(new Control[]{view,bar,new TargetingTitle{Dock=DockStyle.Top,Height=86}});
      // This is the Windows Forms timer, so Tick runs on the UI thread and Poll can update
      // controls directly, 50 times a second.
      Timer poll=new Timer{Interval=20}; poll.Tick+=delegate{Poll();}; poll.Start();}
    // A result of 0 means connected. The packet number changes only when the pad does.
    internal void Poll(){State s; bool connected=XInputGetState(0,out s)==0;
      if(connected!=view.Connected){view.Connected=connected;view.Invalidate();}
      // An unchanged packet skips UpdatePad, so redraws and edge detection run only when the pad
      // changes.
      if(s.packet!=packet){packet=s.packet;view.UpdatePad(s.pad);}}
    [STAThread]
    private static void Main(){Application.EnableVisualStyles();Application.Run(new ControllerSetup());}
}
