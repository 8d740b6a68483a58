// Stand-in for the native engine library EDBCWrapper (see README.md): terminals (Cell/Terminal/Terminal.cs and
// its kinds EdgeTerminal.cs, PointTerminal.cs, PadstackInstanceTerminal.cs, PinGroupTerminal.cs,
// BundleTerminal.cs, TerminalInstanceTerminal.cs), terminal instances (TerminalInstance.cs), edges (Edge.cs,
// PrimitiveEdge.cs, PadEdge.cs) and from Cell/Layout.cs the check of the ports' reference terminals.
//
// A terminal is a "Terminal" child of the layout, d["ObjType"] = LayoutObjType.Terminal, `type` = TerminalType,
// s["Name"] (unique among the layout's terminals), r["Net"] (none allowed), d["IsRef"] (created as a reference
// terminal). Per kind:
// - edge terminal: its edges as "Edge" children, copies of the edges given, in the order given;
// - point terminal: s["X"], s["Y"] (Value texts) and s["Layer"] (a layer name of the layout's stackup);
// - padstack-instance terminal: r["PadstackInstance"] (one terminal per instance) and s["Layer"];
// - pin-group terminal: r["PinGroup"] (one terminal per pin group) and s["Layer"];
// - terminal-instance terminal: r["TerminalInstance"];
// - bundle terminal: v["TerminalIds"], the ids of its terminals in the order given (a terminal is in one bundle
//   at most; a bundle holds no bundle). Ungroup deletes the bundle, so its terminals are free again.
// Properties: d["Boundary"] (BoundaryType, a new terminal is a port), s["Impedance"] (new: 50ohm),
// s["Amplitude"], s["Phase"], d["TermToGround"], d["HfssPIType"], s["Model"], r["RefTerm"], the reference layer
// s["RefLayer"] with s["RefLayerContext"] (the hierarchy context: cell instance names, each followed by '\n',
// walked down from the terminal's layout through each instance's r["ReferenceLayout"]), d["UseRefFromHierarchy"],
// d["AutoPort"], d["CircuitPort"], RLC as s["R"], s["L"], s["C"], d["REnabled"], d["LEnabled"], d["CEnabled"],
// d["RlcParallel"] (new: parallel), post-processing as s["PP.VMag"], s["PP.VPhase"], s["PP.DeembedLength"],
// s["PP.Z0"], d["PP.Deembed"], d["PP.Renormalize"], d["PP.DeembedGapL"], and solver options as
// s["Solver:<product>:<solver name>"].
// A terminal is a reference terminal when it was created as one or another terminal has it as its reference.
//
// An edge is an "Edge" object, `type` = EdgeType: a primitive edge keeps r["Primitive"] and d["X"], d["Y"] (a
// point on the primitive's outline); a pad edge keeps r["PadstackInstance"], s["Layer"] and its polygon data as
// a "PolygonData" child, r["EdgeData"]. Edges that Create hands out have no owner; a terminal keeps copies.
//
// A terminal instance is a "TerminalInstance" child of the layout, d["ObjType"] = LayoutObjType.TerminalInstance,
// r["Net"], r["CellInstance"] (its owning cell instance in the same layout) and r["Definition"] (the terminal of
// the layout that the cell instance refers to), with s["Name"] that terminal's name when created.
#include <cmath>

#include "geometry.h"

#include <algorithm>

enum { OT_Terminal = 2, OT_TerminalInstance = 3, OT_CellInstance = 4 };
enum TermType { TT_Edge = 0, TT_Point = 1, TT_TermInst = 2, TT_PadstackInst = 3, TT_Bundle = 4, TT_PinGroup = 5 };
enum { ET_PrimitiveEdge = 0, ET_PadEdge = 1 };
enum { BT_Port = 0 };

extern "C" void* EDBPrimitive_GetFastPolygon(void* h);   // primitives.cpp: a new polygon of the outline

static Obj* layout_of(Obj* o) { return ancestor(o, "Layout"); }

static const char* kTypeNames[] = {"an edge", "a point", "a terminal-instance", "a padstack-instance", "a bundle", "a pin-group"};

// A live terminal (of that TerminalType when type >= 0), else an Error naming fn.
static Obj* term(void* h, const char* fn, int32_t type = -1)
{
    Obj* t = need(h, fn, "Terminal");
    if (t && type >= 0 && t->type != type) {
        error(std::string(fn) + ": the terminal " + t->name() + " is not " + kTypeNames[type] + " terminal");
        return nullptr;
    }
    return t;
}

static std::vector<Obj*> terminals(Obj* layout) { return kids(layout, "Terminal"); }

static Obj* find_term(Obj* layout, const std::string& name)
{
    if (name.empty()) return nullptr;
    for (Obj* t : terminals(layout))
        if (t->name() == name) return t;
    return nullptr;
}

// A non-empty name that no other terminal of the layout has; otherwise an Error.
static bool name_ok(Obj* layout, Obj* self, const std::string& n, const char* fn)
{
    Obj* other = find_term(layout, n);
    if (n.empty() || (other && other != self)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    return true;
}

// The net given (none for a null handle), which must be a live net of the layout.
static bool net_ok(Obj* layout, void* hNet, const char* fn, Obj*& net)
{
    net = nullptr;
    if (!hNet) return true;
    net = need(hNet, fn, "Net");
    if (net && layout_of(net) != layout) { error(std::string(fn) + ": the net " + net->name() + " is in another layout"); net = nullptr; }
    return net != nullptr;
}

// The name of a live layer that the layout's stackup has; otherwise an error and false.
static bool stackup_layer_name(Obj* layout, void* hLayer, const char* fn, std::string& name)
{
    Obj* layer = need(hLayer, fn, "Layer");
    if (!layer) return false;
    name = layer->name();
    if (!layout_layer(layout, name)) { error(std::string(fn) + ": the layout has no layer " + name); return false; }
    return true;
}

// An object of that kind in the layout, else an Error.
static Obj* in_layout(Obj* layout, void* h, const char* fn, const char* kind)
{
    Obj* o = need(h, fn, kind);
    if (o && layout_of(o) != layout) { error(std::string(fn) + ": the " + kind + " is in another layout"); return nullptr; }
    return o;
}

// The layout's terminal that refers to target under key, if any.
static Obj* term_referring(Obj* layout, const std::string& key, Obj* target)
{
    for (Obj* t : terminals(layout))
        if (t->ref(key) == target) return t;
    return nullptr;
}

// Checks the common parts and creates the terminal.
static Obj* new_term(void* hLayout, void* hNet, const char* name, int32_t type, int32_t isRef, const char* fn)
{
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* net = nullptr;
    if (!layout || !net_ok(layout, hNet, fn, net) || !name_ok(layout, nullptr, cstr(name), fn)) return nullptr;
    Obj* t = make("Terminal", layout, type);
    t->d["ObjType"] = OT_Terminal;
    t->s["Name"] = cstr(name);
    t->r["Net"] = net;
    t->d["IsRef"] = isRef != 0;
    return t;
}

// ---------------------------------------------------------------- terminals

EXPORT int32_t EDBTerm_GetType(void* h)
{
    LOCK;
    if (!h) return -1;
    Obj* t = term(h, "EDBTerm_GetType");
    return t ? t->type : -1;
}

EXPORT void* EDBTerm_FindByName(void* hLayout, const char* name)
{
    LOCK;
    Obj* layout = need(hLayout, "EDBTerm_FindByName", "Layout");
    return layout ? find_term(layout, cstr(name)) : nullptr;
}

GET_STR(EDBTerm_GetName, bool, "Terminal", "Name")

EXPORT bool EDBTerm_SetName(void* h, const char* name)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_SetName");
    if (!t || !name_ok(layout_of(t), t, cstr(name), "EDBTerm_SetName")) return false;
    t->s["Name"] = cstr(name);
    return true;
}

GET_REF(EDBTerm_GetReferenceTerminal, "Terminal", "RefTerm")

// Another live terminal of the same layout; a null handle clears the reference.
EXPORT bool EDBTerm_SetReferenceTerminal(void* h, void* hRef)
{
    LOCK;
    const char* fn = "EDBTerm_SetReferenceTerminal";
    Obj* t = term(h, fn);
    if (!t) return false;
    Obj* ref = hRef ? in_layout(layout_of(t), hRef, fn, "Terminal") : nullptr;
    if (hRef && !ref) return false;
    if (ref == t) { error(std::string(fn) + ": the terminal " + t->name() + " cannot be its own reference"); return false; }
    t->r["RefTerm"] = ref;
    return true;
}

EXPORT bool EDBTerm_IsReferenceTerminal(void* h)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_IsReferenceTerminal");
    return t && (t->num("IsRef") != 0 || term_referring(layout_of(t), "RefTerm", t));
}

// The layout that the context's cell instances lead to, walking down from the layout given; null when a name
// is not a cell instance there or the instance refers to no layout.
static Obj* context_layout(Obj* layout, const std::vector<std::string>& context)
{
    for (const std::string& name : context) {
        Obj* inst = nullptr;
        for (Obj* o : kids(layout, "CellInstance"))
            if (o->name() == name) { inst = o; break; }
        layout = inst ? inst->ref("ReferenceLayout") : nullptr;
        if (!layout) return nullptr;
    }
    return layout;
}

EXPORT void* EDBTerm_GetReferenceLayer(void* h)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_GetReferenceLayer");
    if (!t || t->str("RefLayer").empty()) return nullptr;
    Obj* layout = context_layout(layout_of(t), block_list(t->str("RefLayerContext").c_str()));
    return layout ? layout_layer(layout, t->str("RefLayer")) : nullptr;
}

// A layer of the terminal's own stackup.
EXPORT bool EDBTerm_SetReferenceLayer(void* h, void* hLayer)
{
    LOCK;
    const char* fn = "EDBTerm_SetReferenceLayer";
    Obj* t = term(h, fn);
    std::string name;
    if (!t || !stackup_layer_name(layout_of(t), hLayer, fn, name)) return false;
    t->s["RefLayer"] = name;
    t->s.erase("RefLayerContext");
    return true;
}

// A layer of the layout that the hierarchy context (a block string of cell instance names, or none) leads to.
EXPORT bool EDBTerm_SetReferenceLayer2(void* h, const char* layer, const char* context)
{
    LOCK;
    const char* fn = "EDBTerm_SetReferenceLayer2";
    Obj* t = term(h, fn);
    if (!t) return false;
    std::vector<std::string> path = block_list(context);
    Obj* layout = context_layout(layout_of(t), path);
    if (!layout) { error(std::string(fn) + ": the hierarchy context leads to no layout"); return false; }
    if (!layout_layer(layout, cstr(layer))) { error(std::string(fn) + ": the layout has no layer " + cstr(layer)); return false; }
    t->s["RefLayer"] = cstr(layer);
    std::string ctx;
    for (const std::string& name : path) ctx += name + '\n';
    t->s["RefLayerContext"] = ctx;
    return true;
}

// The bundle of the layout whose terminals include t.
static Obj* bundle_of(Obj* t)
{
    for (Obj* b : kids(layout_of(t), "Terminal", TT_Bundle)) {
        auto it = b->v.find("TerminalIds");
        if (it != b->v.end() && std::count(it->second.begin(), it->second.end(), (double)t->id)) return b;
    }
    return nullptr;
}

EXPORT void* EDBTerm_GetBundleTerminal(void* h) { LOCK; Obj* t = term(h, "EDBTerm_GetBundleTerminal"); return t ? bundle_of(t) : nullptr; }

GET_NUM(EDBTerm_GetUseReferenceFromHierarchy, bool, "Terminal", "UseRefFromHierarchy")
SET_NUM(EDBTerm_SetUseReferenceFromHierarchy, bool, int32_t, "Terminal", "UseRefFromHierarchy")
GET_NUM(EDBTerm_GetIsAutoPort, bool, "Terminal", "AutoPort")
SET_NUM(EDBTerm_SetIsAutoPort, bool, int32_t, "Terminal", "AutoPort")
GET_NUM(EDBTerm_GetIsCircuitPort, bool, "Terminal", "CircuitPort")
SET_NUM(EDBTerm_SetIsCircuitPort, bool, int32_t, "Terminal", "CircuitPort")

EXPORT int32_t EDBTerm_GetBoundaryType(void* h) { LOCK; Obj* t = term(h, "EDBTerm_GetBoundaryType"); return t ? (int32_t)t->num("Boundary", BT_Port) : -1; }
SET_NUM(EDBTerm_SetBoundaryType, bool, int32_t, "Terminal", "Boundary")

EXPORT void* EDBTerm_GetImpedance(void* h) { LOCK; Obj* t = term(h, "EDBTerm_GetImpedance"); return t ? get_value(t, "Impedance", "50ohm") : nullptr; }
SET_VAL(EDBTerm_SetImpedance, bool, "Terminal", "Impedance")
GET_VAL(EDBTerm_GetSourceAmplitude, "Terminal", "Amplitude")
SET_VAL(EDBTerm_SetSourceAmplitude, bool, "Terminal", "Amplitude")
GET_VAL(EDBTerm_GetSourcePhase, "Terminal", "Phase")
SET_VAL(EDBTerm_SetSourcePhase, bool, "Terminal", "Phase")
GET_NUM(EDBTerm_GetTerminalToGround, int32_t, "Terminal", "TermToGround")
SET_NUM(EDBTerm_SetTerminalToGround, bool, int32_t, "Terminal", "TermToGround")
GET_NUM(EDBTerm_GetHfssPIType, int32_t, "Terminal", "HfssPIType")
SET_NUM(EDBTerm_SetHfssPIType, bool, int32_t, "Terminal", "HfssPIType")
GET_STR(EDBTerm_GetModel, bool, "Terminal", "Model")
SET_STR(EDBTerm_SetModel, bool, "Terminal", "Model")

EXPORT bool EDBTerm_GetRLC(void* h, void** r, int32_t* re, void** l, int32_t* le, void** c, int32_t* ce, int32_t* ispar)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_GetRLC");
    if (!t) return false;
    if (r) *r = get_value(t, "R");
    if (l) *l = get_value(t, "L");
    if (c) *c = get_value(t, "C");
    if (re) *re = t->num("REnabled") != 0;
    if (le) *le = t->num("LEnabled") != 0;
    if (ce) *ce = t->num("CEnabled") != 0;
    if (ispar) *ispar = t->num("RlcParallel", 1) != 0;
    return true;
}

EXPORT bool EDBTerm_SetRLC(void* h, void* r, int32_t re, void* l, int32_t le, void* c, int32_t ce, int32_t ispar)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_SetRLC");
    if (!t) return false;
    set_value(t, "R", r);
    set_value(t, "L", l);
    set_value(t, "C", c);
    t->d["REnabled"] = re != 0;
    t->d["LEnabled"] = le != 0;
    t->d["CEnabled"] = ce != 0;
    t->d["RlcParallel"] = ispar != 0;
    return true;
}

EXPORT bool EDBTerm_GetPortPostProcessingProp(void* h, void** vMag, void** vPh, void** dL, void** rZ0, int32_t* de, int32_t* dr, int32_t* dg)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_GetPortPostProcessingProp");
    if (!t) return false;
    if (vMag) *vMag = get_value(t, "PP.VMag");
    if (vPh) *vPh = get_value(t, "PP.VPhase");
    if (dL) *dL = get_value(t, "PP.DeembedLength");
    if (rZ0) *rZ0 = get_value(t, "PP.Z0");
    if (de) *de = t->num("PP.Deembed") != 0;
    if (dr) *dr = t->num("PP.Renormalize") != 0;
    if (dg) *dg = t->num("PP.DeembedGapL") != 0;
    return true;
}

EXPORT bool EDBTerm_SetPortPostProcessingProp(void* h, void* vMag, void* vPh, void* dL, void* rZ0, int32_t de, int32_t dr, int32_t dg)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_SetPortPostProcessingProp");
    if (!t) return false;
    set_value(t, "PP.VMag", vMag);
    set_value(t, "PP.VPhase", vPh);
    set_value(t, "PP.DeembedLength", dL);
    set_value(t, "PP.Z0", rZ0);
    t->d["PP.Deembed"] = de != 0;
    t->d["PP.Renormalize"] = dr != 0;
    t->d["PP.DeembedGapL"] = dg != 0;
    return true;
}

static std::string solver_prefix(int32_t product) { return "Solver:" + std::to_string(product) + ":"; }

EXPORT bool EDBTerm_GetProductSolverOption(void* h, int32_t product, const char* solver, StrCb cb)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_GetProductSolverOption");
    ret_str(cb, t ? t->str(solver_prefix(product) + cstr(solver)) : "");
    return t != nullptr;
}

EXPORT bool EDBTerm_SetProductSolverOption(void* h, int32_t product, const char* solver, const char* option)
{
    LOCK;
    const char* fn = "EDBTerm_SetProductSolverOption";
    Obj* t = term(h, fn);
    if (!t) return false;
    if (cstr(solver).empty()) { error(std::string(fn) + ": the solver name is empty"); return false; }
    t->s[solver_prefix(product) + cstr(solver)] = cstr(option);
    return true;
}

// The names of the solvers that have an option for the product, in name order.
EXPORT bool EDBTerm_GetProductSolverNames(void* h, int32_t product, StrCb cb)
{
    LOCK;
    Obj* t = term(h, "EDBTerm_GetProductSolverNames");
    std::vector<std::string> names;
    std::string prefix = solver_prefix(product);
    if (t)
        for (auto& [key, option] : t->s)
            if (key.compare(0, prefix.size(), prefix) == 0) names.push_back(key.substr(prefix.size()));
    ret_str(cb, list_xml(names));
    return t != nullptr;
}

// Every port (a port boundary that is no reference terminal) whose reference terminal is on no net is named;
// true when there is none.
EXPORT int32_t EDBLayout_ArePortReferenceTerminalsConnected(void* h, StrCb cb)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_ArePortReferenceTerminalsConnected", "Layout");
    std::vector<std::string> ports;
    for (Obj* t : terminals(layout)) {
        Obj* ref = t->ref("RefTerm");
        bool isRef = t->num("IsRef") != 0 || term_referring(layout, "RefTerm", t);
        if (ref && t->num("Boundary", BT_Port) == BT_Port && !isRef && !ref->ref("Net")) ports.push_back(t->name());
    }
    ret_str(cb, list_xml(ports));
    return layout && ports.empty();
}

// ---------------------------------------------------------------- edges

EXPORT int32_t EDBEdge_GetEdgeType(void* h)
{
    LOCK;
    if (!h) return -1;
    Obj* e = need(h, "EDBEdge_GetEdgeType", "Edge");
    return e ? e->type : -1;
}

static Obj* edge(void* h, const char* fn, int32_t type)
{
    Obj* e = need(h, fn, "Edge");
    if (e && e->type != type) { error(std::string(fn) + ": the edge is of another type"); return nullptr; }
    return e;
}

static double seg_dist(P2 p, P2 a, P2 b)
{
    double dx = b.x - a.x, dy = b.y - a.y, len2 = dx * dx + dy * dy;
    double s = len2 > 0 ? std::clamp(((p.x - a.x) * dx + (p.y - a.y) * dy) / len2, 0.0, 1.0) : 0;
    return std::hypot(p.x - a.x - s * dx, p.y - a.y - s * dy);
}

// Whether p lies on the outline (or a hole's outline) of the shape, within a millionth-part of its size.
static bool on_outline(const Shape& s, P2 p)
{
    double llx, lly, urx, ury;
    if (!shape_bbox(s, llx, lly, urx, ury)) return false;
    double tol = std::max(1e-6 * std::hypot(urx - llx, ury - lly), 1e-12);
    std::vector<const Ring*> rings{&s.outer};
    for (const Ring& h : s.holes) rings.push_back(&h);
    for (const Ring* r : rings) {
        std::vector<P2> pts = ring_flatten(*r, M_PI / 1800);
        for (size_t i = 0; i + 1 < pts.size() + (r->closed ? 1 : 0); ++i)
            if (seg_dist(p, pts[i], pts[(i + 1) % pts.size()]) <= tol) return true;
    }
    return false;
}

// An edge of the primitive's outline through the point (x, y).
EXPORT void* EDBPrimEdge_Create(void* hPrim, double x, double y)
{
    LOCK;
    const char* fn = "EDBPrimEdge_Create";
    Obj* p = need(hPrim, fn, "Primitive");
    if (!p) return nullptr;
    Obj* poly = live(EDBPrimitive_GetFastPolygon(p));
    bool on = poly && on_outline(poly_shape(poly), P2{x, y});
    if (poly) kill(poly);
    if (!on) { error(std::string(fn) + ": the point (" + fmt(x) + ", " + fmt(y) + ") is on no edge of the primitive"); return nullptr; }
    Obj* e = make("Edge", nullptr, ET_PrimitiveEdge);
    e->r["Primitive"] = p;
    e->d["X"] = x;
    e->d["Y"] = y;
    return e;
}

EXPORT bool EDBPrimEdge_GetParameters(void* h, void** hPrim, double* x, double* y)
{
    LOCK;
    Obj* e = edge(h, "EDBPrimEdge_GetParameters", ET_PrimitiveEdge);
    if (!e) return false;
    if (hPrim) *hPrim = e->ref("Primitive");
    if (x) *x = e->num("X");
    if (y) *y = e->num("Y");
    return true;
}

// An edge of the instance's pad on a layer of its layout's stackup, with the edge's polygon data.
EXPORT void* EDBPadEdge_Create(void* hInst, void* hLayer, void* hEdgeData)
{
    LOCK;
    const char* fn = "EDBPadEdge_Create";
    Obj* inst = need(hInst, fn, "PadstackInstance");
    std::string layer;
    if (!inst || !stackup_layer_name(layout_of(inst), hLayer, fn, layer)) return nullptr;
    Obj* data = need(hEdgeData, fn, "PolygonData");
    if (!data) return nullptr;
    Obj* e = make("Edge", nullptr, ET_PadEdge);
    e->r["PadstackInstance"] = inst;
    e->s["Layer"] = layer;
    e->r["EdgeData"] = poly_copy(data, e);
    return e;
}

EXPORT bool EDBPadEdge_GetParameters(void* h, void** hInst, void** hLayer, void** hEdgeData)
{
    LOCK;
    Obj* e = edge(h, "EDBPadEdge_GetParameters", ET_PadEdge);
    if (!e) return false;
    Obj* inst = e->ref("PadstackInstance");
    Obj* data = e->ref("EdgeData");
    if (hInst) *hInst = inst;
    if (hLayer) *hLayer = inst ? layout_layer(layout_of(inst), e->str("Layer")) : nullptr;
    if (hEdgeData) *hEdgeData = data ? poly_copy(data) : nullptr;
    return true;
}

// ---------------------------------------------------------------- edge terminals

// The live edges given, each on an object of the layout; otherwise an Error.
static bool edges_ok(Obj* layout, void** hs, int32_t count, const char* fn, std::vector<Obj*>& out)
{
    if (count <= 0) { error(std::string(fn) + ": an edge terminal needs an edge"); return false; }
    for (int32_t i = 0; i < count; ++i) {
        Obj* e = need(hs[i], fn, "Edge");
        if (!e) return false;
        Obj* on = e->ref(e->type == ET_PadEdge ? "PadstackInstance" : "Primitive");
        if (!on || layout_of(on) != layout) { error(std::string(fn) + ": an edge is on no object of the layout"); return false; }
        out.push_back(e);
    }
    return true;
}

static void set_edges(Obj* t, const std::vector<Obj*>& edges)
{
    std::vector<Obj*> old = kids(t, "Edge");
    for (Obj* e : edges) clone(e, t);
    for (Obj* o : old) kill(o);
}

EXPORT void* EDBEdgeTerm_Create(void* hLayout, void* hNet, const char* name, void** edges, int32_t count, int32_t isRef)
{
    LOCK;
    const char* fn = "EDBEdgeTerm_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    std::vector<Obj*> es;
    if (!layout || !edges_ok(layout, edges, count, fn, es)) return nullptr;
    Obj* t = new_term(layout, hNet, name, TT_Edge, isRef, fn);
    if (t) set_edges(t, es);
    return t;
}

EXPORT bool EDBEdgeTerm_GetEdges(void* h, LongVecCb cb)
{
    LOCK;
    Obj* t = term(h, "EDBEdgeTerm_GetEdges", TT_Edge);
    ret_objs(cb, t ? kids(t, "Edge") : std::vector<Obj*>());
    return t != nullptr;
}

EXPORT bool EDBEdgeTerm_SetEdges(void* h, void** edges, int32_t count)
{
    LOCK;
    const char* fn = "EDBEdgeTerm_SetEdges";
    Obj* t = term(h, fn, TT_Edge);
    std::vector<Obj*> es;
    if (!t || !edges_ok(layout_of(t), edges, count, fn, es)) return false;
    set_edges(t, es);
    return true;
}

// ---------------------------------------------------------------- point terminals

EXPORT void* EDBPointTerm_Create(void* hLayout, void* hNet, const char* name, int32_t isRef)
{
    LOCK;
    return new_term(hLayout, hNet, name, TT_Point, isRef, "EDBPointTerm_Create");
}

EXPORT bool EDBPointTerm_GetParameters(void* h, void** x, void** y, void** hLayer)
{
    LOCK;
    Obj* t = term(h, "EDBPointTerm_GetParameters", TT_Point);
    if (!t) return false;
    if (x) *x = get_value(t, "X");
    if (y) *y = get_value(t, "Y");
    if (hLayer) *hLayer = layout_layer(layout_of(t), t->str("Layer"));
    return true;
}

EXPORT bool EDBPointTerm_SetParameters(void* h, void* x, void* y, void* hLayer)
{
    LOCK;
    const char* fn = "EDBPointTerm_SetParameters";
    Obj* t = term(h, fn, TT_Point);
    std::string layer;
    if (!t || !stackup_layer_name(layout_of(t), hLayer, fn, layer)) return false;
    set_value(t, "X", x);
    set_value(t, "Y", y);
    t->s["Layer"] = layer;
    return true;
}

// ---------------------------------------------------------------- padstack-instance terminals

// A padstack instance of the layout that no terminal other than self is on.
static Obj* free_inst(Obj* layout, void* hInst, Obj* self, const char* fn)
{
    Obj* inst = in_layout(layout, hInst, fn, "PadstackInstance");
    Obj* other = inst ? term_referring(layout, "PadstackInstance", inst) : nullptr;
    if (other && other != self) { error(std::string(fn) + ": the padstack instance already has the terminal " + other->name()); return nullptr; }
    return inst;
}

EXPORT void* EDBPSInstTerm_Create(void* hLayout, void* hNet, const char* name, void* hInst, void* hLayer, int32_t isRef)
{
    LOCK;
    const char* fn = "EDBPSInstTerm_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* inst = layout ? free_inst(layout, hInst, nullptr, fn) : nullptr;
    std::string layer;
    if (!inst || !stackup_layer_name(layout, hLayer, fn, layer)) return nullptr;
    Obj* t = new_term(layout, hNet, name, TT_PadstackInst, isRef, fn);
    if (!t) return nullptr;
    t->r["PadstackInstance"] = inst;
    t->s["Layer"] = layer;
    return t;
}

EXPORT bool EDBPSInstTerm_GetParameters(void* h, void** hInst, void** hLayer)
{
    LOCK;
    Obj* t = term(h, "EDBPSInstTerm_GetParameters", TT_PadstackInst);
    if (!t) return false;
    if (hInst) *hInst = t->ref("PadstackInstance");
    if (hLayer) *hLayer = layout_layer(layout_of(t), t->str("Layer"));
    return true;
}

EXPORT bool EDBPSInstTerm_SetParameters(void* h, void* hInst, void* hLayer)
{
    LOCK;
    const char* fn = "EDBPSInstTerm_SetParameters";
    Obj* t = term(h, fn, TT_PadstackInst);
    Obj* inst = t ? free_inst(layout_of(t), hInst, t, fn) : nullptr;
    std::string layer;
    if (!inst || !stackup_layer_name(layout_of(t), hLayer, fn, layer)) return false;
    t->r["PadstackInstance"] = inst;
    t->s["Layer"] = layer;
    return true;
}

// ---------------------------------------------------------------- pin-group terminals

// A pin group of the layout that no terminal other than self is on.
static Obj* free_group(Obj* layout, void* hGroup, Obj* self, const char* fn)
{
    Obj* group = in_layout(layout, hGroup, fn, "PinGroup");
    Obj* other = group ? term_referring(layout, "PinGroup", group) : nullptr;
    if (other && other != self) { error(std::string(fn) + ": the pin group already has the terminal " + other->name()); return nullptr; }
    return group;
}

EXPORT void* EDBPinGroupTerm_Create(void* hLayout, void* hNet, const char* name, void* hGroup, int32_t isRef)
{
    LOCK;
    const char* fn = "EDBPinGroupTerm_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* group = layout ? free_group(layout, hGroup, nullptr, fn) : nullptr;
    if (!group) return nullptr;
    Obj* t = new_term(layout, hNet, name, TT_PinGroup, isRef, fn);
    if (t) t->r["PinGroup"] = group;
    return t;
}

EXPORT void* EDBPinGroupTerm_GetPinGroup(void* h) { LOCK; Obj* t = term(h, "EDBPinGroupTerm_GetPinGroup", TT_PinGroup); return t ? t->ref("PinGroup") : nullptr; }

EXPORT bool EDBPinGroupTerm_SetPinGroup(void* h, void* hGroup)
{
    LOCK;
    const char* fn = "EDBPinGroupTerm_SetPinGroup";
    Obj* t = term(h, fn, TT_PinGroup);
    Obj* group = t ? free_group(layout_of(t), hGroup, t, fn) : nullptr;
    if (!group) return false;
    t->r["PinGroup"] = group;
    return true;
}

EXPORT void* EDBPinGroupTerm_GetLayer(void* h)
{
    LOCK;
    Obj* t = term(h, "EDBPinGroupTerm_GetLayer", TT_PinGroup);
    return t ? layout_layer(layout_of(t), t->str("Layer")) : nullptr;
}

EXPORT bool EDBPinGroupTerm_SetLayer(void* h, void* hLayer)
{
    LOCK;
    const char* fn = "EDBPinGroupTerm_SetLayer";
    Obj* t = term(h, fn, TT_PinGroup);
    std::string layer;
    if (!t || !stackup_layer_name(layout_of(t), hLayer, fn, layer)) return false;
    t->s["Layer"] = layer;
    return true;
}

// ---------------------------------------------------------------- terminal-instance terminals

EXPORT void* EDBTermInstTerm_Create(void* hLayout, void* hNet, const char* name, void* hTermInst, int32_t isRef)
{
    LOCK;
    const char* fn = "EDBTermInstTerm_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* ti = layout ? in_layout(layout, hTermInst, fn, "TerminalInstance") : nullptr;
    if (!ti) return nullptr;
    Obj* t = new_term(layout, hNet, name, TT_TermInst, isRef, fn);
    if (t) t->r["TerminalInstance"] = ti;
    return t;
}

EXPORT void* EDBTermInstTerm_GetTerminalInstance(void* h) { LOCK; Obj* t = term(h, "EDBTermInstTerm_GetTerminalInstance", TT_TermInst); return t ? t->ref("TerminalInstance") : nullptr; }

EXPORT bool EDBTermInstTerm_SetTerminalInstance(void* h, void* hTermInst)
{
    LOCK;
    const char* fn = "EDBTermInstTerm_SetTerminalInstance";
    Obj* t = term(h, fn, TT_TermInst);
    Obj* ti = t ? in_layout(layout_of(t), hTermInst, fn, "TerminalInstance") : nullptr;
    if (!ti) return false;
    t->r["TerminalInstance"] = ti;
    return true;
}

// ---------------------------------------------------------------- bundle terminals

// The terminals given, all of one layout, none a bundle or in one; the bundle takes the layout of the first.
EXPORT void* EDBBundleTerm_Create(void** hs, int32_t count)
{
    LOCK;
    const char* fn = "EDBBundleTerm_Create";
    if (count <= 0) { error(std::string(fn) + ": a bundle needs a terminal"); return nullptr; }
    std::vector<Obj*> members;
    for (int32_t i = 0; i < count; ++i) {
        Obj* t = term(hs[i], fn);
        if (!t) return nullptr;
        if (t->type == TT_Bundle || bundle_of(t) || std::count(members.begin(), members.end(), t)) {
            error(std::string(fn) + ": the terminal " + t->name() + " is a bundle, in a bundle or given twice");
            return nullptr;
        }
        if (!members.empty() && layout_of(t) != layout_of(members[0])) { error(std::string(fn) + ": the terminals are in different layouts"); return nullptr; }
        members.push_back(t);
    }
    Obj* b = make("Terminal", layout_of(members[0]), TT_Bundle);
    b->d["ObjType"] = OT_Terminal;
    for (Obj* t : members) b->v["TerminalIds"].push_back((double)t->id);
    return b;
}

EXPORT bool EDBBundleTerm_GetTerminals(void* h, LongVecCb cb)
{
    LOCK;
    Obj* b = term(h, "EDBBundleTerm_GetTerminals", TT_Bundle);
    std::vector<Obj*> members;
    if (b)
        for (double id : b->v["TerminalIds"])
            if (Obj* t = find_by_id(layout_of(b), (int64_t)id); t && t->kind == "Terminal") members.push_back(t);
    ret_objs(cb, members);
    return b != nullptr;
}

EXPORT bool EDBBundleTerm_Ungroup(void* h)
{
    LOCK;
    Obj* b = term(h, "EDBBundleTerm_Ungroup", TT_Bundle);
    if (b) kill(b);
    return b != nullptr;
}

// ---------------------------------------------------------------- terminal instances

// A terminal instance of the cell instance for the terminal of that name in the layout the cell instance
// refers to; one per cell instance and terminal.
EXPORT void* EDBTermInst_Create(void* hLayout, void* hNet, void* hCellInst, const char* refTermName)
{
    LOCK;
    const char* fn = "EDBTermInst_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* net = nullptr;
    if (!layout || !net_ok(layout, hNet, fn, net)) return nullptr;
    Obj* ci = in_layout(layout, hCellInst, fn, "CellInstance");
    if (!ci) return nullptr;
    Obj* def = find_term(ci->ref("ReferenceLayout"), cstr(refTermName));
    if (!def) { error(std::string(fn) + ": the cell instance " + ci->name() + " has no terminal " + cstr(refTermName)); return nullptr; }
    for (Obj* o : kids(layout, "TerminalInstance"))
        if (o->ref("CellInstance") == ci && o->ref("Definition") == def) {
            error(std::string(fn) + ": the cell instance " + ci->name() + " already has an instance of " + def->name());
            return nullptr;
        }
    Obj* ti = make("TerminalInstance", layout);
    ti->d["ObjType"] = OT_TerminalInstance;
    ti->s["Name"] = def->name();
    ti->r["Net"] = net;
    ti->r["CellInstance"] = ci;
    ti->r["Definition"] = def;
    return ti;
}

GET_REF(EDBTermInst_GetOwningCellInstance, "TerminalInstance", "CellInstance")
GET_REF(EDBTermInst_GetDefinitionTerminal, "TerminalInstance", "Definition")

// The definition terminal's name now, else the name it had when the instance was made.
EXPORT bool EDBTermInst_GetDefinitionTerminalName(void* h, StrCb cb)
{
    LOCK;
    Obj* ti = need(h, "EDBTermInst_GetDefinitionTerminalName", "TerminalInstance");
    Obj* def = ti ? ti->ref("Definition") : nullptr;
    ret_str(cb, def ? def->name() : ti ? ti->name() : "");
    return ti != nullptr;
}
