using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Threading;
using System.Text;

using TalraRo.TableXplorer.Common;

internal sealed class TableEntityDialog : Form
{
  private IContainer components;
  private ListView entityListView;
  
  public TableEntityDialog()
  {
    InitializeComponent();
  }
  
  protected override void Dispose(bool Disposing)
  {
    if (Disposing && (components != null)) {
      components.Dispose();
    }
    base.Dispose(Disposing);
  }
  
  private void InitializeComponent()
  {
    ComponentResourceManager resources;
    Button _CancelButton;
    resources = new ComponentResourceManager(typeof(TableEntityDialog));
    entityListView = new ListView();
    _CancelButton = new Button();
    SuspendLayout();
    resources.ApplyResources(_CancelButton, StringDecryptor.DecodeString(93867075));
    _CancelButton.DialogResult = DialogResult.Cancel;
    _CancelButton.Name = StringDecryptor.DecodeString(93867075);
    _CancelButton.UseVisualStyleBackColor = true;
    resources.ApplyResources(entityListView, StringDecryptor.DecodeString(93867117));
    entityListView.FullRowSelect = true;
    entityListView.MultiSelect = false;
    entityListView.Name = StringDecryptor.DecodeString(93867117);
    entityListView.ShowItemToolTips = true;
    entityListView.UseCompatibleStateImageBehavior = false;
    entityListView.View = View.Details;
    AcceptButton = _CancelButton;
    resources.ApplyResources(this, StringDecryptor.DecodeString(93867420));
    AutoScaleMode = AutoScaleMode.Font;
    CancelButton = _CancelButton;
    Controls.Add(_CancelButton);
    Controls.Add(entityListView);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = StringDecryptor.DecodeString(93867408);
    ShowIcon = false;
    ShowInTaskbar = false;
    Load += new EventHandler(this.OnDialogLoad);
    ResumeLayout(false);
  }
  
  public void PopulateEntities(List<ITableEntity> entities)
  {
    int i;
    ListViewItem item;
    Dictionary<string, object> properties;
    string key;
    object value;
    entityListView.Columns.Add(StringDecryptor.DecodeString(93867448), 100);
    entityListView.Columns.Add(StringDecryptor.DecodeString(93867435), 100);
    entityListView.BeginUpdate();
    try {
      foreach (ITableEntity entity in entities) {
        item = new ListViewItem();
        item.Text = entity.PartitionKey;
        item.SubItems.Add(entity.RowKey);
        properties = entity.Properties.ToDictionary(
          (prop) => prop.Name,
          (prop) => prop.Value,
          StringComparer.CurrentCulture);
        for (i = 2; (i < entityListView.Columns.Count); i++) {
          key = entityListView.Columns[i].Text;
          if (properties.ContainsKey(key)) {
            value = properties[key];
            item.SubItems.Add((value == null) ? null : ((value is byte[]) ? VisualizationHelper.ByteBufferToString(((byte[])(value))) : value.ToString()));
            properties.Remove(key);
          }
          else {
            item.SubItems.Add(((string)(null)));
          }
        }
        foreach (string pkey in properties.Keys) {
          if (entityListView.Columns.Count < 1024) {
            entityListView.Columns.Add(pkey, 100);
            value = properties[pkey];
            item.SubItems.Add((value == null) ? null : ((value is byte[]) ? VisualizationHelper.ByteBufferToString(((byte[])(value))) : value.ToString()));
          }
        }
        entityListView.Items.Add(item);
      }
    }
    finally {
      entityListView.EndUpdate();
    }
  }
  
  private void OnDialogLoad(object sender, EventArgs e)
  {
    this.Font = System.Drawing.SystemFonts.DialogFont;
    ControlHelpers.SetDefaultCueBanner(entityListView);
  }
}

internal static partial class StringDecryptor
{
  private static IntStringMap stringCache;
  private static EncodedStreamReader reader;
  private static byte[] sharedKey;
  private static short fixedKeyLength;
  private static int state;
  private static byte[] publicKeyToken;
  private static int streamKey;
  private static int callerSeed;
  private static CallerKind callerKind;
  
  [MethodImpl(MethodImplOptions.NoInlining)]
  static StringDecryptor()
  {
    int mix;
    MethodBase method;
    StackTrace trace;
    StackFrame frame;
    int seedA;
    int seedB;
    int depth;
    seedA = -410831466;
    seedB = 1063689199 ^ seedA;
    stringCache = new IntStringMap(1066867788 + seedA + seedB);
    depth = 1;
    trace = new StackTrace(depth, false);
    depth--;
    frame = trace.GetFrame(depth);
    mix = ~-~-(-~~-~(1906057247 - seedA - seedB)) ^ -~~-~-(-~~-~(seedA ^ -769443339 ^ seedB));
    method = (frame == null) ? null : frame.GetMethod();
    if (frame != null) {
      mix ^= ~-(-~-~~-~-~(752688111 + seedA + seedB));
    }
    Type callerType;
    callerType = (method == null) ? null : method.DeclaringType;
    if (callerType == typeof(RuntimeMethodHandle)) {
      mix ^= -1066866890 - seedA - seedB + depth;
      callerKind |= CallerKind.Reflection;
    }
    else if (callerType == null) {
      callerKind |= CallerKind.Unknown;
      mix ^= -~~-(-~-~~(seedA ^ -1063652188 ^ seedB));
    }
    else if (callerType.Assembly != typeof(StringDecryptor).Assembly) {
      mix ^= -342665480 - seedA - seedB;
      callerKind |= CallerKind.ForeignAssembly;
    }
    else {
      callerKind |= CallerKind.SameAssembly;
      mix ^= -~-~-~~-(-~~((1066850001 + seedA) ^ seedB)) - depth;
    }
    callerSeed += mix;
  }
  
  private static void Decompress(byte[] buffer, int sp, byte[] text)
  {
    int di = 0;
    int flag = 0;
    int mask = 128;
    int num4 = text.Length;
    while (di < num4) {
      if ((mask = (mask << 1)) == 256) {
        mask = 1;
        flag = buffer[sp++];
      }
      if (((flag & mask) != 0)) {
        int codeLength = (buffer[sp] >> 2) + 3;
        int pos = ((buffer[sp] << 8) | buffer[(sp + 1)]) & 1023;
        sp += 2;
        int wpos = (di - pos);
        if ((wpos < 0)) {
          return;
        }
        while (((codeLength = (codeLength - 1)) >= 0) && (di < num4)) {
          text[di++] = text[wpos++];
        }
      }
      else {
        text[di++] = buffer[sp++];
      }
    }
  }
  
  [MethodImpl(MethodImplOptions.NoInlining)]
  internal static string DecodeString(int id)
  {
    int seedA;
    int seedB;
    IntStringMap cacheLock;
    seedA = 1658742338;
    seedB = 385284980 - seedA;
    Monitor.Enter((cacheLock = stringCache));
    try {
      string text;
      int keyMix;
      int offset;
      int header;
      int part;
      byte[] key;
      StringBuilder builder;
      while (true) {
        text = stringCache.Lookup(id);
        if ((text != null)) {
          return text;
        }
        if ((reader == null)) {
          Assembly thisAssembly;
          thisAssembly = Assembly.GetExecutingAssembly();
          state |= seedA + -383674610 + seedB;
          builder = new StringBuilder();
          part = 922491775 - seedA - seedB;
          builder.Append((char)(part >> 16)).Append((char)part);
          part = (seedA ^ 154791057) + seedB;
          builder.Append((char)part).Append((char)(part >> 16));
          part = 922884982 - seedA - seedB;
          builder.Append((char)(part >> 16)).Append((char)part);
          part = (seedA ^ 154332310) + seedB;
          builder.Append((char)(part >> 16)).Append((char)part);
          part = seedA + 1899843314 - seedB;
          builder.Append((char)part).Append((char)(part >> 16));
          part = -1362759401 - seedA + seedB;
          builder.Append((char)part);
          Stream stream;
          stream = thisAssembly.GetManifestResourceStream(builder.ToString());
          int depth;
          depth = 1;
          StackTrace currentStack;
          currentStack = new StackTrace(depth, false);
          state ^= ((seedA ^ -691615686) - seedB) | depth;
          depth--;
          StackFrame frame;
          frame = currentStack.GetFrame(depth);
          MethodBase method;
          method = (frame == null) ? null : frame.GetMethod();
          state ^= depth + ((385285108 - seedA) ^ seedB);
          Type callerType;
          callerType = (method == null) ? null : method.DeclaringType;
          if ((frame == null)) {
            state ^= (seedA ^ 691316163) + seedB;
          }
          bool suspicious;
          suspicious = (callerType == typeof(RuntimeMethodHandle));
          state ^= (seedA + 1362767696) ^ seedB;
          if (!suspicious) {
            suspicious = (callerType == null);
            if (suspicious) {
              state ^= (seedA ^ -691696761) - seedB;
            }
          }
          if (suspicious == (currentStack != null)) {
            state ^= 32;
          }
          state ^= ((-1362761098 - seedA) + seedB) | (1 + depth);
          reader = new EncodedStreamReader(stream);
          short headerLength;
          headerLength = (short)(reader.ReadShort() ^ (short)~-~-(-~~-~(-691631649 ^ seedA ^ seedB)));
          if ((headerLength == 0)) {
            fixedKeyLength = (short)(reader.ReadShort() ^ (short)~-~-(-~~-(-~~(-1362736047 - seedA + seedB))));
          }
          else {
            sharedKey = reader.ReadBytes(headerLength);
          }
          AssemblyName name;
          try {
            name = thisAssembly.GetName();
          }
          catch {
            name = new AssemblyName(thisAssembly.FullName);
          }
          publicKeyToken = name.GetPublicKeyToken();
          if (((publicKeyToken != null) && (publicKeyToken.Length == 0))) {
            publicKeyToken = null;
          }
          keyMix = callerSeed;
          callerSeed = 0;
          long checksum;
          checksum = LicenseGuard.GetAssemblyChecksum();
          keyMix ^= (int)checksum;
          keyMix ^= -1296113186 ^ seedA ^ seedB;
          keyMix ^= 1415347798 + seedA - seedB;
          keyMix ^= -~~-~-(-~~-~(-824866024 ^ seedA ^ seedB));
          state = (state & (seedA + -116849666 + seedB)) ^ ((seedA ^ -691615244) - seedB);
          streamKey = keyMix;
          if ((((int)callerKind & ~-~-(-~~-~((seedA + -385284963) ^ seedB))) == 0)) {
            state = (seedA ^ -691591506) - seedB;
          }
        }
        else {
          keyMix = streamKey;
        }
        if (state == (-1362723638 - seedA + seedB)) {
          char[] marker;
          marker = new char[3];
          marker[0] = (char)((seedA ^ -691604536) - seedB);
          marker[1] = '0';
          marker[2] = (char)(-385284892 + seedA + seedB);
          return new string(marker);
        }
        offset = id ^ ((125164504 - seedA) ^ seedB) ^ keyMix;
        offset ^= seedA + 1425202583 - seedB;
        reader.GetBaseStream().Position = offset;
        if ((sharedKey != null)) {
          key = sharedKey;
        }
        else {
          short keyLength;
          if ((fixedKeyLength == -1)) {
            keyLength = (short)(reader.ReadShort() ^ ((691606036 ^ seedA) + seedB) ^ offset);
          }
          else {
            keyLength = fixedKeyLength;
          }
          if ((keyLength == 0)) {
            key = null;
          }
          else {
            key = reader.ReadBytes(keyLength);
            for (int keyIndex = 0; (keyIndex != key.Length); keyIndex++) {
              key[keyIndex] ^= (byte)(streamKey >> ((keyIndex & 3) << 3));
            }
          }
        }
        header = reader.ReadInt() ^ offset ^ -~-~-~-~~-~((seedA + 508479250) ^ seedB) ^ keyMix;
        if ((header != ((-1362767602 - seedA) | seedB))) {
          break;
        }
        byte[] redirect;
        redirect = reader.ReadBytes(4);
        id = 470594796 ^ seedA ^ seedB ^ keyMix;
        id = (redirect[2] | (redirect[3] << 16) | (redirect[0] << 8) | (redirect[1] << 24)) ^ -id;
      }
      bool skipCache;
      bool singleByteChars;
      bool compressed;
      skipCache = ((header & (1899638512 + seedA - seedB)) != 0);
      singleByteChars = ((header & (seedA + 1762198668 + seedB)) != 0);
      compressed = ((header & (-1765346448 ^ seedA ^ seedB)) != 0);
      header &= seedA ^ -650572657 ^ seedB;
      byte[] data;
      data = ByteCipher.Transform(key, reader.ReadBytes(header));
      if ((publicKeyToken != null) != (state != (386892794 - seedA - seedB))) {
        for (int n = 0; n < header; n++) {
          byte tokenByte;
          tokenByte = publicKeyToken[n & 7];
          tokenByte = ((byte)((tokenByte << 3) | (tokenByte >> 5)));
          data[n] = ((byte)((data[n] ^ tokenByte)));
        }
      }
      int stateCheck;
      stateCheck = (state - 12);
      int length;
      byte[] plain;
      if (!compressed) {
        length = header;
        plain = data;
      }
      else {
        length = data[2] | (data[0] << 16) | (data[3] << 8) | (data[1] << 24);
        plain = new byte[length];
        Decompress(data, 4, plain);
      }
      if (singleByteChars && (stateCheck == ((690066698 ^ seedA) + seedB))) {
        char[] chars;
        chars = new char[length];
        for (int charIndex = 0; charIndex < length; charIndex++) {
          chars[charIndex] = (char)plain[charIndex];
        }
        text = new string(chars);
      }
      else {
        text = Encoding.Unicode.GetString(plain, 0, plain.Length);
      }
      stateCheck += ((((1362767627 + seedA) ^ seedB) + (3 & stateCheck)) << 5);
      if ((stateCheck != ((seedA ^ 786326826) + seedB))) {
        int number;
        number = ((header + id) ^ ((385172876 - seedA) ^ seedB)) ^ (stateCheck & ((-691602307 ^ seedA) - seedB));
        builder = new StringBuilder();
        part = (385285036 - seedA) ^ seedB;
        builder.Append((char)(byte)part);
        text = number.ToString(builder.ToString());
      }
      if (!skipCache) {
        text = string.Intern(text);
        stringCache.Insert(id, text);
        if ((stringCache.GetCount() == ((-691604529 ^ seedA) - seedB))) {
          reader.CloseStream();
          reader = null;
          publicKeyToken = null;
          sharedKey = null;
        }
      }
      return text;
    }
    finally {
      Monitor.Exit(cacheLock);
    }
  }
  
  private sealed class EncodedStreamReader
  {
    private Stream stream;
    private byte[] buffer;
    
    public EncodedStreamReader(Stream stream)
    {
      this.stream = stream;
      this.buffer = new byte[4];
    }
    
    public Stream GetBaseStream()
    {
      return this.stream;
    }
    
    public short ReadShort()
    {
      FillBuffer(2);
      return ((short)(((this.buffer[0] | (this.buffer[1] << 8)))));
    }
    
    public int ReadInt()
    {
      FillBuffer(4);
      return (((this.buffer[0] | (this.buffer[1] << 8)) 
                | (this.buffer[2] << 16)) 
                | (this.buffer[3] << 24));
    }
    
    private void ThrowEndOfStream()
    {
      throw new EndOfStreamException();
    }
    
    private void FillBuffer(int count)
    {
      int num = 0;
      int num2 = 0;
      if ((count == 1)) {
        num2 = this.stream.ReadByte();
        if ((num2 == -1)) {
          this.ThrowEndOfStream();
        }
        this.buffer[0] = ((byte)(num2));
        return;
      }
      do {
        num2 = this.stream.Read(this.buffer, num, (count - num));
        if ((num2 == 0)) {
          this.ThrowEndOfStream();
        }
        num += num2;
      }
      while ((num < count));
    }
    
    public void CloseStream()
    {
      Stream stream;
      stream = this.stream;
      this.stream = null;
      if ((stream != null)) {
        stream.Close();
      }
      this.buffer = null;
    }
    
    public byte[] ReadBytes(int count)
    {
      if ((count < 0)) {
        throw new ArgumentOutOfRangeException();
      }
      byte[] numArray = new byte[count];
      int num = 0;
      do {
        int num2 = this.stream.Read(numArray, num, count);
        if ((num2 == 0)) {
          break;
        }
        num += num2;
        count -= num2;
      }
      while ((count > 0));
      if ((num != numArray.Length)) {
        byte[] buffer;
        buffer = new byte[num];
        Buffer.BlockCopy(numArray, 0, buffer, 0, num);
        numArray = buffer;
      }
      return numArray;
    }
  }
  
  [DefaultMember("Item")]
  internal sealed class IntStringMap
  {
    private Slot[] slots;
    
    private int count;
    
    public IntStringMap()
    {
      this.slots = new Slot[16];
    }
    
    public IntStringMap(int slots)
    {
      int num;
      num = 16;
      slots <<= 1;
      while ((num < slots) && (num > 0)) {
        num <<= 1;
      }
      if ((num < 0)) {
        num = 16;
      }
      this.slots = new Slot[num];
    }
    
    public int GetCount()
    {
      return this.count;
    }
    
    private void Grow()
    {
      Slot[] cA;
      int num;
      cA = this.slots;
      num = cA.Length;
      int num2;
      num2 = (num * 2);
      if ((num2 <= 0)) {
        return;
      }
      { Slot[] cD;
        int num5;
        cD = new Slot[num2];
        num5 = 0;
        for (int num6 = 0; (num6 < num); num6++) {
          string value;
          value = cA[num6].value;
          if ((value != null)) {
            int key;
            int num4;
            key = cA[num6].key;
            num4 = (key & (num2 - 1));
            while (true) {
              if ((cD[num4].value == null)) {
                cD[num4].value = value;
                cD[num4].key = key;
                num5 += 1;
                break;
              }
              num4 += 1;
              if ((num4 >= num2)) {
                num4 = 0;
              }
            }
          }
        }
        this.slots = cD;
        this.count = num5;
      }
    }
    
    public string Lookup(int key)
    {
      Slot[] slots;
      int num;
      slots = this.slots;
      num = slots.Length;
      int num2;
      num2 = ((key & (num - 1)));
      string text;
      text = null;
      while (true) {
        if ((slots[num2].key == key)) {
          text = slots[num2].value;
          break;
        }
        if ((slots[num2].value == null)) {
          break;
        }
        num2 += 1;
        if ((num2 >= num)) {
          num2 = 0;
        }
      }
      return text;
    }
    
    public void Insert(int key, string value)
    {
      Slot[] slots;
      int num;
      int num2;
      int num3;
      slots = this.slots;
      num = slots.Length;
      num2 = (num >> 1);
      num3 = ((key & (num - 1)));
      while (true) {
        int num4;
        num4 = slots[num3].key;
        bool flag;
        flag = (slots[num3].value == null);
        if ((((num4 == key) || flag))) {
          slots[num3].value = value;
          if (flag) {
            slots[num3].key = key;
            this.count += 1;
            if ((this.count > num2)) {
              this.Grow();
            }
          }
          return;
        }
        num3 += 1;
        if ((num3 >= num)) {
          num3 = 0;
        }
      }
    }
    
    internal struct Slot
    {
      public int key;
      public string value;
    }
  }
}

[System.Diagnostics.DebuggerNonUserCode()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
internal sealed class ResourceStrings
{
  private static System.Resources.ResourceManager resourceManager;
  
  private static System.Globalization.CultureInfo resourceCulture;
  
  internal ResourceStrings()
  {
  }
  
  internal static System.Resources.ResourceManager GetResourceManager()
  {
    if (object.ReferenceEquals(resourceManager, null))
    {
      System.Resources.ResourceManager temp = new System.Resources.ResourceManager(StringDecryptor.DecodeString(93866746), typeof(ResourceStrings).Assembly);
      resourceManager = temp;
    }
    return resourceManager;
  }
  
  internal static System.Globalization.CultureInfo GetCulture()
  {
    return resourceCulture;
  }
  
  internal static void SetCulture(System.Globalization.CultureInfo value)
  {
    resourceCulture = value;
  }
  
  internal static string GetCancellingText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866556), resourceCulture);
  }
  
  internal static string GetColumnsFailedFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866541), resourceCulture);
  }
  
  internal static string GetImportFailedFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866570), resourceCulture);
  }
  
  internal static string GetImportCompletedFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866611), resourceCulture);
  }
  
  internal static string GetEmptyPartitionKeyText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866903), resourceCulture);
  }
  
  internal static string GetSampleFailedFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866921), resourceCulture);
  }
  
  internal static string GetEmptyRowKeyText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866963), resourceCulture);
  }
  
  internal static string GetImportTitleFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866991), resourceCulture);
  }
  
  internal static string GetSummaryFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866767), resourceCulture);
  }
  
  internal static string GetSampleTitle()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866806), resourceCulture);
  }
  
  internal static string GetDeletingExistingText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866839), resourceCulture);
  }
  
  internal static string GetConnectingText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93866867), resourceCulture);
  }
  
  internal static string GetQueryingText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93865097), resourceCulture);
  }
  
  internal static string GetFinishingText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93865135), resourceCulture);
  }
  
  internal static string GetImportingRowsText()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93865168), resourceCulture);
  }
  
  internal static string GetImportedCountFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93865205), resourceCulture);
  }
  
  internal static string GetSampleCountFormat()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93864982), resourceCulture);
  }
  
  internal static string GetImportCaption()
  {
    return GetResourceManager().GetString(StringDecryptor.DecodeString(93865013), resourceCulture);
  }
}

internal static class ByteCipher
{
  public static byte[] Transform(byte[] restartKeyBlock, byte[] encData)
  {
    byte num;
    num = restartKeyBlock[1];
    int flength;
    flength = encData.Length;
    byte rembytes;
    rembytes = ((byte)((((flength + 11) 
                  ^ (num + 7)))));
    uint seed;
    seed = ((restartKeyBlock[0] | (((uint)restartKeyBlock[2]) << 8)) + (((uint)rembytes) << 3));
    ushort rndval;
    rndval = 0;
    for (int i = 0; (i < flength); i++) {
      byte keyByte;
      byte bk;
      if (((i & 1) == 0)) {
        seed = ((((seed * 214013) + 2531011)));
        rndval = ((ushort) ((seed >> 16)));
      }
      keyByte = ((byte)(rndval));
      rndval = ((ushort)((rndval >> 8)));
      bk = encData[i];
      encData[i] = ((byte) ((bk ^ num ^ (rembytes + 3) ^ keyByte)));
      rembytes = bk;
    }
    return encData;
  }
}

namespace TalraRo.TableXplorer.Import
{
  [Serializable()]
  internal sealed class ConnectionProperties : INotifyPropertyChanged, ICloneable
  {
    private string _UserName;
    
    private string _Password;
    
    private string _ServerName;
    
    private string _DatabaseName;
    
    [NonSerialized]
    private PropertyChangedEventHandler _PropertyChanged;
    
    public ConnectionProperties()
    {
    }
    
    public string GetUserName()
    {
      return this._UserName;
    }
    
    public void SetUserName(string value)
    {
      if ((this._UserName != value))
      {
        this._UserName = value;
        this.OnPropertyChanged(StringDecryptor.DecodeString(93867160));
      }
    }
    
    public string GetPassword()
    {
      return this._Password;
    }
    
    public void SetPassword(string value)
    {
      if ((this._Password != value))
      {
        this._Password = value;
        this.OnPropertyChanged(StringDecryptor.DecodeString(93867151));
      }
    }
    
    public string GetServerName()
    {
      return this._ServerName;
    }
    
    public void SetServerName(string value)
    {
      if ((this._ServerName != value))
      {
        this._ServerName = value;
        this.OnPropertyChanged(StringDecryptor.DecodeString(93867198));
      }
    }
    
    public string GetDatabaseName()
    {
      return this._DatabaseName;
    }
    
    public void SetDatabaseName(string value)
    {
      if ((this._DatabaseName != value))
      {
        this._DatabaseName = value;
        this.OnPropertyChanged(StringDecryptor.DecodeString(93867183));
      }
    }
    
    public string GetDisplayName()
    {
      if ((!string.IsNullOrEmpty(this._ServerName)))
      {
        return (this._ServerName + (StringDecryptor.DecodeString(93867226) + this._DatabaseName));
      }
      return StringDecryptor.DecodeString(93867218);
    }
    
    public object Clone()
    {
      ConnectionProperties cloneInstance;
      cloneInstance = ((ConnectionProperties)(this.MemberwiseClone()));
      return cloneInstance;
    }
    
    private void OnPropertyChanged(string propertyName)
    {
      PropertyChangedEventHandler handler;
      handler = this._PropertyChanged;
      if ((handler != null))
      {
        handler(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    
    public override string ToString()
    {
      return string.Format(StringDecryptor.DecodeString(93867259), (string.IsNullOrEmpty(this._ServerName) ? StringDecryptor.DecodeString(93867218) : this._ServerName), this._DatabaseName, (string.IsNullOrEmpty(this._UserName) ? StringDecryptor.DecodeString(93867042) : string.Format(StringDecryptor.DecodeString(93867014), this._UserName, this._Password)));
    }
    
    public event PropertyChangedEventHandler PropertyChanged
    {
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add
      {
        this._PropertyChanged = ((PropertyChangedEventHandler)(System.Delegate.Combine(this._PropertyChanged, value)));
      }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove
      {
        this._PropertyChanged = ((PropertyChangedEventHandler)(System.Delegate.Remove(this._PropertyChanged, value)));
      }
    }
  }
}
