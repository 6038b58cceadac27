using System.Runtime.InteropServices;

namespace SolleBex.Core;

/// <summary>Takes the GPU's load from the Windows performance counters (GPU Engine\Utilization
/// Percentage), with a plain API call and no Admin rights. Two numbers: the load of the busiest engine
/// instance overall, and of that same instance for the processes of the encoder.
///
/// The set of counters is resolved lazily, once. The query and its buffer live together under the same
/// lock for every reading, so readings from different threads don't mix.</summary>
public static class GpuLoad
{
    /// <summary>
    /// Guards the lazy open, the query and counter handles and the adapter luid, so concurrent Take
    /// calls never collect into or read the same query at once.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>Description of the adapter with the most dedicated video memory (software renderers excluded).</summary>
    public static string? Name { get; private set; }
    private static nint query, counter;
    private static bool tried, ok;
    /// <summary>The "luid_0x.._0x.." of the adapter with the most dedicated video memory, as DXGI reports it
    /// and as the Engine counters name it. Resolved with the first reading; cleared when no counter matches it anymore.</summary>
    private static string? luid;

    /// <summary>Current load: the busiest engine instance (summed over all processes, capped at 100) and the
    /// share of that instance coming from the processes whose ids are in <paramref name="work"/>. Null when the
    /// counters couldn't be opened; zeros when the sample couldn't be read.</summary>
    public static Reading Take(ICollection<int> work)
    {
        lock (Gate)
        {
            if (!tried) Open();
            if (!ok) return null!;

            if (PdhCollectQueryData(query) != 0) return new(0, 0);

            uint size = 0, count = 0;
            // First call passes no buffer, only to learn the size. Anything other than
            // PDH_MORE_DATA, or a zero size, means there is nothing to read this time.
            if (PdhGetFormattedCounterArray(counter, Fmt, ref size, out count, 0) != MoreData || size == 0) return new(0, 0);
            nint buf = Marshal.AllocHGlobal((int)size);
            try
            {
                if (PdhGetFormattedCounterArray(counter, Fmt, ref size, out count, buf) != 0) return new(0, 0);

                var perEngine = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                var encPerEngine = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                int all = 0, alive = 0;
                for (int i = 0; i < count; i++)
                {
                    // Each item is a name pointer at offset 0, the status at 8 and the double at
                    // 16.
                    nint ev = buf + i * ItemSize;
                    if ((uint)Marshal.ReadInt32(ev, 8) > 1) continue;   // valid or new data only
                    string name = Marshal.PtrToStringUni(Marshal.ReadIntPtr(ev)) ?? "";
                    int k = name.IndexOf("luid_", StringComparison.OrdinalIgnoreCase);
                    if (k < 0) continue;
                    all++;
                    // Once an adapter luid is known, only instances of that adapter count toward
                    // alive and the sums. With no luid, every instance counts.
                    if (luid is not null && string.Compare(name, k, luid, 0, luid.Length, StringComparison.OrdinalIgnoreCase) != 0) continue;
                    alive++;
                    double v = BitConverter.Int64BitsToDouble(Marshal.ReadInt64(ev, 16));
                    if (v <= 0) continue;

                    // Dropping the "pid_N_" prefix leaves "luid_.._phys_.._eng_.._engtype_..", so
                    // the same engine is summed over all processes.
                    string instance = name[k..];
                    perEngine[instance] = perEngine.GetValueOrDefault(instance) + v;
                    // For "pid_1234_luid_..." k is 9 and the span (4, 5) gives "1234". The k > 5
                    // test requires at least one digit before the underscore.
                    if (work.Count > 0 && k > 5 && name.StartsWith("pid_", StringComparison.OrdinalIgnoreCase)
                        && int.TryParse(name.AsSpan(4, k - 5), out int p) && work.Contains(p))
                        encPerEngine[instance] = encPerEngine.GetValueOrDefault(instance) + v;
                }
                // This reading already skipped everything and returns zeros. Clearing luid lets
                // the next reading use all adapters.
                if (luid != null && all > 0 && alive == 0) luid = null; // no counter matches the adapter anymore - read all of them

                if (perEngine.Count == 0) return new(0, 0);
                // The busiest instance, and the encoder's share of that same instance.
                var pick = perEngine.MaxBy(kv => kv.Value);
                // Values are uncapped and summed over processes, so they can exceed 100 before the
                // cap.
                return new(
                    Math.Min(100, pick.Value),
                    Math.Min(100, encPerEngine.GetValueOrDefault(pick.Key)));
            }
            finally { Marshal.FreeHGlobal(buf); }
        }
    }

    /// <summary>Picks, through DXGI, the hardware adapter with the most dedicated video memory and keeps its
    /// description and luid.</summary>
    private static void MainCard()
    {
        var iid = typeof(IDXGIFactory1).GUID;
        // On failure Name and luid stay null, and readings cover every adapter.
        if (CreateDXGIFactory1(ref iid, out var f1) != 0 || f1 is not IDXGIFactory1 factory) return;
        try
        {
            ulong vram = 0;
            bool any = false;
            // Enumeration ends at the first non-zero HRESULT or after 16 adapters.
            for (uint i = 0; i < 16 && factory.EnumAdapters1(i, out var a) == 0; i++)
            {
                try
                {
                    if (a.GetDesc1(out var d) != 0) continue;
                    if ((d.Flags & DXGI_ADAPTER_FLAG_SOFTWARE) != 0 || d.VendorId == 0x1414) continue; // software renderer
                    // On a tie in dedicated memory the earlier adapter is kept.
                    if (any && d.DedicatedVideoMemory <= vram) continue;
                    any = true; vram = d.DedicatedVideoMemory;
                    Name = (d.Description ?? "").Trim();
                    if (Name.Length == 0) Name = null;
                    // Each half is 8 hex digits, e.g. high 0 and low 0x1A2B give
                    // "luid_0x00000000_0x00001A2B". Matching ignores case.
                    luid = "luid_0x" + ((uint)d.LuidHigh).ToString("X8") + "_0x" + d.LuidLow.ToString("X8");
                }
                finally { Marshal.ReleaseComObject(a); }
            }
        }
        finally { Marshal.ReleaseComObject(factory); }
    }

    private static void Open()
    {
        // Set first so a failed open is never retried.
        tried = true;
        try { MainCard(); } catch { } // without an adapter the counters are read for all of them
        try
        {
            // One query over every GPU engine instance; the first collection primes the rates.
            if (PdhOpenQuery(null, 0, out query) != 0) return;
            // Closing the query on failure keeps ok false without leaving a handle open.
            if (PdhAddEnglishCounter(query, CounterPath, 0, out counter) != 0) { PdhCloseQuery(query); return; }
            // Utilization is a rate and needs two samples. Priming here lets the first Take return
            // a value.
            PdhCollectQueryData(query);
            ok = true;
        }
        catch { ok = false; }
    }

    /// <summary>Point in time of the load of the GPU.</summary>
    /// <param name="Pct">Load of the busiest engine instance, capped at 100.</param>
    /// <param name="Work">Load of that same instance from the processes of the encoder, capped at 100.</param>
    public sealed record Reading(double Pct, double Work);

    /// <summary>
    /// NOCAP100 lets values above 100 through, and Take caps them.
    /// </summary>
    private const uint Fmt = 0x0200 | 0x8000;                       // PDH_FMT_DOUBLE | NOCAP100
    private const uint MoreData = 0x800007D2;
    /// <summary>Instances are named pid_*_luid_*_phys_*_eng_*_engtype_*.</summary>
    private const string CounterPath = "\\GPU Engine(*)\\Utilization Percentage";
    /// <summary>
    /// 8-byte pointer, 4-byte status, 4 bytes padding, 8-byte double. The offsets in Take depend on
    /// this.
    /// </summary>
    private const int ItemSize = 24;                                 // PDH_FMT_COUNTERVALUE_ITEM_W on x64

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct AdapterDesc1 // DXGI_ADAPTER_DESC1
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Description;
        public uint VendorId, DeviceId, SubSysId, Revision;
        /// <summary>
        /// nuint matches SIZE_T, so the following LUID lands at the right offset.
        /// </summary>
        public nuint DedicatedVideoMemory, DedicatedSystemMemory, SharedSystemMemory;  // SIZE_T
        public uint LuidLow;     // LUID - what the performance counters call 'luid' is these two halves in hex
        public int LuidHigh;
        public uint Flags;       // DXGI_ADAPTER_FLAG
    }

    private const uint DXGI_ADAPTER_FLAG_SOFTWARE = 2;

    // vtable order: IDXGIObject (4) -> IDXGIFactory -> IDXGIFactory1; IDXGIObject (4) -> IDXGIAdapter -> IDXGIAdapter1
    [ComImport, Guid("770aae78-f26f-4dba-a829-253c83d1b387"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IDXGIFactory1
    {
        /// <summary>
        /// Placeholders only keep the vtable slots in order. Removing or reordering one makes
        /// EnumAdapters1 call the wrong method.
        /// </summary>
        void SetPrivateData(); void SetPrivateDataInterface(); void GetPrivateData(); void GetParent();
        void EnumAdapters();
        void MakeWindowAssociation(); void GetWindowAssociation(); void CreateSwapChain(); void CreateSoftwareAdapter();
        /// <summary>
        /// PreserveSig returns the HRESULT instead of throwing, so the end of enumeration can be
        /// tested.
        /// </summary>
        [PreserveSig] int EnumAdapters1(uint index, [MarshalAs(UnmanagedType.Interface)] out IDXGIAdapter1 adapter);
    }

    [ComImport, Guid("29038f61-3839-4626-91fd-086879011a05"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    private interface IDXGIAdapter1
    {
        /// <summary>
        /// Slot placeholders, as in IDXGIFactory1. GetDesc1 must stay the first slot after
        /// CheckInterfaceSupport.
        /// </summary>
        void SetPrivateData(); void SetPrivateDataInterface(); void GetPrivateData(); void GetParent();
        void EnumOutputs(); void GetDesc(); void CheckInterfaceSupport();
        [PreserveSig] int GetDesc1(out AdapterDesc1 desc);
    }

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhOpenQuery(string? source, nint user, out nint query);

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhAddEnglishCounter(nint query, string path, nint user, out nint counter);

    [DllImport("pdh.dll")]
    private static extern uint PdhCollectQueryData(nint query);

    [DllImport("pdh.dll", CharSet = CharSet.Unicode)]
    private static extern uint PdhGetFormattedCounterArray(nint counter, uint format, ref uint size, out uint count, nint buffer);

    [DllImport("pdh.dll")]
    private static extern uint PdhCloseQuery(nint query);

    [DllImport("dxgi.dll")]
    private static extern int CreateDXGIFactory1(ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object factory);
}
