// Stand-in for the native engine library EDBCWrapper (see README.md): layout instances, their contexts, object
// instances, collections, iterators and geometries (LayoutInstance/*.cs, EDBLayout_GetLayoutInstance of
// Cell/Layout.cs), the cell operations Cell.CutOut, GenerateAutoHFSSRegions and GenerateViaSmartBox
// (Cell/Cell.cs) and Database.Scale (Database.cs).
//
// A layout instance (kind "LayoutInstance", unowned: C# deletes it) keeps r["Layout"] and, as its items, a
// snapshot of the flattened layout taken when it is made and on Refresh: one object instance per primitive and
// padstack instance of the layout, and per primitive and padstack instance of every layout that a cell instance
// places (r["ReferenceLayout"] of a "CellInstance"), recursively. An object instance (kind "LayoutObjInstance",
// unowned) keeps r["Obj"] (the layout object), r["Top"] (the layout instance's layout) and its context
// v["ContextIds"]: the ids of the cell instances on the way down from the top layout, outermost first. Every
// handle handed out (iterator steps, finds, contexts, geometries, collections) is a fresh unowned object, since
// C# deletes what it is given; instances of deleted objects or cell instances are skipped.
//
// Geometry of an object instance, per layer (a layer is named; the top layout's layer of that name, else the
// object's own layout's, gives the handle, elevations, material and colour):
// - a primitive: its outline (primitives.cpp's, through EDBPrimitive_GetFastPolygon) on s["Layer"]; negative when
//   d["Negative"] is set or it is a void (d["IsVoid"], r["Owner"]); with negatives applied its voids are cut out
//   (the largest piece is kept);
// - a padstack instance: on each signal or conducting layer of its range (s["FromLayer"] to s["ToLayer"] in
//   stack order), the regular pad of its definition's "PadLayer" of that name, else the definition's hole, at
//   the pad's offset and rotation, turned by the instance's rotation and moved to its position.
//   Pads: Circle P0 = diameter; Square P0 = side; Rectangle P0 x P1; Oval P0 x P1 with corner radius P2; Bullet
//   P0 x P1 with its two +x corners rounded by P2; NSidedPolygon P1 corners on a circle of diameter P0; Polygon
//   its polygon; the thermal shapes Round45/Round90 a circle and Square45/Square90 a square of size P0.
// Placed geometry applies the context's cell instance placements (HierarchyObj transform: scale, mirror,
// rotation, offset), innermost first. An instance's geometry collection (kind "LayoutObjInstanceGraphics") holds,
// per layer, one 2D geometry (type 0) per outline, with the layer's colour, its material (a negative one: the
// layer's fill material; a primitive with an HFSS material: that one; a padstack instance: its definition's
// material when set; else the layer's material), and then one 3D geometry (type 1): the outlines extruded from
// the layer's lower to its upper elevation. Geometry iterators advance in place.
//
// Queries (on the snapshot, placed geometry): a find gives the instances whose geometry on the layer (any layer
// when none) lies wholly inside the polygon ("full") and those that only overlap or touch it ("partial"); without
// the split all that overlap or touch are in "full". Nets filter by name (cell instances place the nets of other
// layouts). Touching: the other instances whose positive geometry touches or overlaps on a shared layer.
// Connected: the instances reachable through touching on a shared layer between instances of the same net
// (padstack instances carry a net through their layer range).
// Contexts (kind "LayoutInstanceContext", unowned): r["Top"] and v["ContextIds"]. A context is a black box when
// its innermost cell instance places a cell marked black box (Cell.SetBlackBox). Its placement elevation adds,
// per cell instance, the elevation of its placement layer in the layout it sits in (the layer's top, or its
// bottom when mirrored); its transformation is the chain of placements with that elevation as z (a cell instance
// with 3D placement on contributes its 3D transformation instead; placed 2D geometry keeps the 2D placement).
//
// Cell operations: CutOut makes the cell "<name>_cutout" (then "<name>_cutout2", ...) with a copy of the stackup
// and of the nets given; an included net's primitives (with their voids) and padstack instances that meet the
// polygon are copied, a clipped net's primitives become polygons of their outline (voids cut out) intersected
// with the polygon (cleaning drops pieces below a millionth of the polygon's area) and its padstack instances
// are copied when their position is inside; without a polygon everything of those nets is copied.
// Database.Scale multiplies, in every cell's layout: polygon data points and arc heights, the primitives' lengths
// and positions, padstack instance positions, hole and back-drill sizes, hierarchy object offsets (and the 3D
// anchor, axis and offset of cell instances), MCAD model origins, 3D structure thicknesses, point terminal
// positions and de-embedding lengths, edge points, and the stackup's thicknesses and lower elevations.
#include "geometry.h"

#include <algorithm>
#include <array>
#include <cfloat>
#include <cmath>
#include <functional>
#include <set>

extern "C" {
void* EDBPrimitive_GetFastPolygon(void* h);
bool EDBSLayer_GetThickness(void* h, double* x);
bool EDBSLayer_GetLowerElev(void* h, double* x);
void* EDBCell_Create(void* hdb, int32_t type, const char* name);
void* EDBNet_Create(void* layout, const char* name);
void* EDBRect_Create(void* layout, const char* layer, void* net);
bool EDBRect_SetParameters(void* h, int32_t rep, double p1, double p2, double p3, double p4, double cr, double rot);
}

enum { OT_Primitive = 0, OT_PadstackInstance = 1, OT_CellInstance = 4, OT_Net = 6, OT_Group = 8 };
enum { PT_Polygon = 2 };
enum { LowerLeftUpperRight = 2 };
enum { PadRegular = 0, PadHole = 3 };
enum PadGeom { PG_Circle = 1, PG_Square, PG_Rectangle, PG_Oval, PG_Bullet, PG_NSidedPolygon, PG_Polygon,
               PG_Round45, PG_Round90, PG_Square45, PG_Square90 };
enum { SignalLayer = 0, ConductingLayer = 2 };

static const double kRelTol = 1e-9;
static const double kResolution = 1e-9; // the modelling resolution: 1 nm

using Path = std::vector<Obj*>;

static int32_t obj_type(const Obj* o) { return o && o->d.count("ObjType") ? (int32_t)o->num("ObjType") : -1; }

// A placement text evaluated where the object sits, dflt when unset.
static double text_num(Obj* o, const std::string& key, double dflt)
{
    std::string t = o->str(key);
    return t.empty() ? dflt : eval_or_zero(t, variable_server(o));
}

// ---------------------------------------------------------------- instances and their context

static Obj* new_loi(Obj* obj, const Path& path, Obj* top)
{
    Obj* loi = make("LayoutObjInstance", nullptr);
    loi->r["Obj"] = obj;
    loi->r["Top"] = top;
    auto& ids = loi->v["ContextIds"];
    for (Obj* ci : path) ids.push_back((double)ci->id);
    return loi;
}

// The context's cell instances, false when one of them is gone.
static bool path_of(const Obj* o, Path& path)
{
    path.clear();
    auto it = o->v.find("ContextIds");
    if (it == o->v.end()) return true;
    for (double id : it->second) {
        Obj* ci = find_global((int64_t)id);
        if (!ci) return false;
        path.push_back(ci);
    }
    return true;
}

static bool alive(const Obj* loi)
{
    Path path;
    return loi->ref("Obj") && loi->ref("Top") && path_of(loi, path);
}

static bool same_inst(const Obj* a, const Obj* b)
{
    auto ids = [](const Obj* o) { auto it = o->v.find("ContextIds"); return it == o->v.end() ? std::vector<double>() : it->second; };
    return a->ref("Obj") == b->ref("Obj") && ids(a) == ids(b);
}

// The layout that the context's objects belong to.
static Obj* inner_layout(Obj* top, const Path& path) { return path.empty() ? top : path.back()->ref("ReferenceLayout"); }

// Every primitive and padstack instance of the layout and of what its cell instances place.
static void collect(Obj* layout, Path& path, Obj* top, std::vector<Obj*>& out, std::set<Obj*>& seen)
{
    if (!layout || seen.count(layout)) return;
    seen.insert(layout);
    for (Obj* c : kids(layout, "")) {
        int32_t t = obj_type(c);
        if (t == OT_Primitive || t == OT_PadstackInstance) out.push_back(new_loi(c, path, top));
        else if (t == OT_CellInstance && c->kind == "CellInstance" && c->ref("ReferenceLayout")) {
            path.push_back(c);
            collect(c->ref("ReferenceLayout"), path, top, out, seen);
            path.pop_back();
        }
    }
    seen.erase(layout);
}

static std::vector<Obj*> flatten_layout(Obj* top, Path path = {})
{
    std::vector<Obj*> out;
    std::set<Obj*> seen;
    for (Obj* ci : path) seen.insert(ci->owner);
    collect(inner_layout(top, path), path, top, out, seen);
    return out;
}

// ---------------------------------------------------------------- placement

static Xform2 placement(Obj* ci)
{
    Xform2 t;
    t.scale = text_num(ci, "Scale", 1);
    t.rot = text_num(ci, "Rotation", 0);
    t.mirror = ci->num("Mirror") != 0;
    t.dx = text_num(ci, "XOffset", 0);
    t.dy = text_num(ci, "YOffset", 0);
    return t;
}

// Applies the placements of path[from..], innermost first.
static void place(Shape& s, const Path& path, size_t from = 0)
{
    for (size_t i = path.size(); i-- > from;) shape_transform(s, placement(path[i]));
}

// ---------------------------------------------------------------- layers

static Obj* collection_of(Obj* layout)
{
    for (Obj* lc : kids(layout, "LayerCollection")) return lc;
    return nullptr;
}

// The layer of that name: the top layout's, else the object's own layout's.
static Obj* layer_obj(Obj* top, Obj* own, const std::string& name)
{
    Obj* l = layout_layer(top, name);
    return l ? l : layout_layer(own, name);
}

static double lower_elev(Obj* layer) { double x = 0; if (layer) EDBSLayer_GetLowerElev(layer, &x); return x; }
static double thickness(Obj* layer) { double x = 0; if (layer) EDBSLayer_GetThickness(layer, &x); return x; }

// The signal and conducting layers of a padstack instance's range, in stack order.
static std::vector<std::string> range_layers(Obj* inst)
{
    std::vector<std::string> out;
    std::vector<Obj*> metal;
    for (Obj* l : kids(collection_of(ancestor(inst, "Layout")), "Layer"))
        if ((l->type == SignalLayer || l->type == ConductingLayer) && !l->num("Via")) metal.push_back(l);
    std::string from = inst->str("FromLayer"), to = inst->str("ToLayer");
    int a = -1, b = -1;
    for (size_t i = 0; i < metal.size(); ++i) {
        if (metal[i]->name() == from) a = (int)i;
        if (metal[i]->name() == to) b = (int)i;
    }
    if (a < 0) a = b;
    if (b < 0) b = a;
    if (a < 0) return out;
    for (int i = std::min(a, b); i <= std::max(a, b); ++i) out.push_back(metal[i]->name());
    return out;
}

static std::vector<std::string> obj_layers(Obj* obj)
{
    if (obj->kind == "PadstackInstance") return range_layers(obj);
    return {obj->str("Layer")};
}

// ---------------------------------------------------------------- geometry

struct Geo {
    std::string layer;
    Shape shape;
    bool negative = false;
};

static bool blank(const Shape& s) { return s.outer.pts.size() < 2; }

// A rectangle w x h centred on the origin, its corners (lower right, upper right, upper left, lower left)
// rounded by the radii given.
static Ring rounded_box(double w, double h, const double r[4])
{
    const P2 c[4] = {{w / 2, -h / 2}, {w / 2, h / 2}, {-w / 2, h / 2}, {-w / 2, -h / 2}};
    const P2 in[4] = {{1, 0}, {0, 1}, {-1, 0}, {0, -1}};
    Ring ring;
    for (int i = 0; i < 4; ++i) {
        double rad = std::min(std::max(r[i], 0.0), std::min(w, h) / 2);
        P2 out = in[(i + 1) % 4];
        if (rad <= 0) { ring.add(c[i]); continue; }
        // a quarter circle bulging outwards, to the right of a counter-clockwise outline
        ring.add({c[i].x - in[i].x * rad, c[i].y - in[i].y * rad}, -rad * (1 - std::cos(M_PI / 4)));
        ring.add({c[i].x + out.x * rad, c[i].y + out.y * rad});
    }
    return ring;
}

static bool pad_shape(Obj* pad, Shape& s)
{
    auto p = [pad](int i) { return value_num(pad, "P" + std::to_string(i)); };
    const double none[4] = {0, 0, 0, 0};
    s = Shape();
    switch ((int)pad->num("Geometry")) {
    case PG_Circle: case PG_Round45: case PG_Round90: s.outer = ring_circle(0, 0, p(0) / 2); break;
    case PG_Square: case PG_Square45: case PG_Square90: s.outer = rounded_box(p(0), p(0), none); break;
    case PG_Rectangle: s.outer = rounded_box(p(0), p(1), none); break;
    case PG_Oval: { double r[4] = {p(2), p(2), p(2), p(2)}; s.outer = rounded_box(p(0), p(1), r); break; }
    case PG_Bullet: { double r[4] = {p(2), p(2), 0, 0}; s.outer = rounded_box(p(0), p(1), r); break; }
    case PG_NSidedPolygon: {
        int n = (int)std::lround(p(1));
        for (int i = 0; i < n && n >= 3; ++i)
            s.outer.add({p(0) / 2 * std::cos(2 * M_PI * i / n), p(0) / 2 * std::sin(2 * M_PI * i / n)});
        break;
    }
    case PG_Polygon: for (Obj* poly : kids(pad, "PolygonData")) { s = poly_shape(poly); break; } break;
    default: return false;
    }
    if (blank(s) || shape_area(s) <= 0) return false;
    Xform2 t;
    t.rot = value_num(pad, "Rotation");
    t.dx = value_num(pad, "OffsetX");
    t.dy = value_num(pad, "OffsetY");
    shape_transform(s, t);
    return true;
}

static Obj* def_data(Obj* inst)
{
    for (Obj* d : kids(inst->ref("Def"), "PadstackDefData")) return d;
    return nullptr;
}

static Obj* pad_of(Obj* holder, int32_t type)
{
    for (Obj* p : kids(holder, "Pad", type)) return p;
    return nullptr;
}

static std::vector<Obj*> voids_of(Obj* prim)
{
    std::vector<Obj*> out;
    for (Obj* v : kids(prim->owner, "Primitive"))
        if (v->num("IsVoid") && v->ref("Owner") == prim) out.push_back(v);
    return out;
}

static Shape prim_outline(Obj* prim)
{
    Obj* poly = live(EDBPrimitive_GetFastPolygon(prim));
    Shape s = poly ? poly_shape(poly) : Shape();
    kill(poly);
    return s;
}

static bool negative(Obj* obj) { return obj->kind == "Primitive" && (obj->num("Negative") || (obj->num("IsVoid") && obj->ref("Owner"))); }

static Shape largest(const std::vector<Shape>& pieces)
{
    Shape best;
    double area = -1;
    for (auto& s : pieces)
        if (shape_area(s) > area) { area = shape_area(s); best = s; }
    return best;
}

// The object's geometry in its own layout's coordinates, on one layer (all when empty).
static std::vector<Geo> local_geos(Obj* obj, const std::string& layer = "", bool applyNeg = false)
{
    std::vector<Geo> out;
    if (obj->kind == "Primitive") {
        if (!layer.empty() && obj->str("Layer") != layer) return out;
        Geo g{obj->str("Layer"), prim_outline(obj), negative(obj)};
        if (blank(g.shape)) return out;
        std::vector<Shape> cuts;
        for (Obj* v : voids_of(obj)) {
            Shape c = prim_outline(v);
            if (!blank(c)) cuts.push_back(c);
        }
        if (applyNeg && !cuts.empty()) g.shape = largest(shapes_bool(OpSubtract, {g.shape}, cuts));
        if (!blank(g.shape)) out.push_back(g);
    } else if (obj->kind == "PadstackInstance") {
        Obj* data = def_data(obj);
        Xform2 t;
        t.rot = value_num(obj, "Rotation");
        t.dx = value_num(obj, "X");
        t.dy = value_num(obj, "Y");
        for (const std::string& name : range_layers(obj)) {
            if (!layer.empty() && name != layer) continue;
            Obj* pad = pad_of(find_kid(data, "PadLayer", name), PadRegular);
            Geo g{name, Shape(), false};
            if (!(pad && pad_shape(pad, g.shape)) && !((pad = pad_of(data, PadHole)) && pad_shape(pad, g.shape))) continue;
            shape_transform(g.shape, t);
            out.push_back(g);
        }
    }
    return out;
}

// The instance's geometry, placed in the top layout (or left in its own layout's coordinates when local).
static std::vector<Geo> geos(const Obj* loi, const std::string& layer = "", bool local = false, bool applyNeg = false)
{
    Path path;
    Obj* obj = loi->ref("Obj");
    if (!obj || !path_of(loi, path)) return {};
    std::vector<Geo> out = local_geos(obj, layer, applyNeg);
    if (!local)
        for (auto& g : out) place(g.shape, path);
    return out;
}

struct Box {
    double llx = DBL_MAX, lly = DBL_MAX, urx = -DBL_MAX, ury = -DBL_MAX;
    bool ok() const { return llx <= urx; }
    void add(const Shape& s)
    {
        double a, b, c, d;
        if (!shape_bbox(s, a, b, c, d)) return;
        llx = std::min(llx, a); lly = std::min(lly, b); urx = std::max(urx, c); ury = std::max(ury, d);
    }
    bool meets(const Box& o) const { return ok() && o.ok() && llx <= o.urx && o.llx <= urx && lly <= o.ury && o.lly <= ury; }
};

static Box box_of(const std::vector<Geo>& gs)
{
    Box b;
    for (auto& g : gs) b.add(g.shape);
    return b;
}

static bool touch(const Shape& a, const Shape& b)
{
    Box ba, bb;
    ba.add(a);
    bb.add(b);
    double tol = kRelTol * std::max({1.0, std::fabs(ba.urx), std::fabs(ba.ury), std::fabs(ba.llx), std::fabs(ba.lly)});
    ba.llx -= tol; ba.lly -= tol; ba.urx += tol; ba.ury += tol;
    return ba.meets(bb) && shape_distance(a, b) <= tol;
}

static bool inside(const Shape& s, const Shape& region)
{
    double area = shape_area(s), rest = 0;
    for (auto& piece : shapes_bool(OpSubtract, {s}, {region})) rest += shape_area(piece);
    return rest <= kRelTol * std::max(area, 1e-30) + 1e-30;
}

// Two instances touch when positive outlines on a shared layer meet.
static bool touching(const std::vector<Geo>& a, const std::vector<Geo>& b)
{
    for (auto& ga : a)
        for (auto& gb : b)
            if (!ga.negative && !gb.negative && ga.layer == gb.layer && touch(ga.shape, gb.shape)) return true;
    return false;
}

static std::string net_name(const Obj* loi)
{
    Obj* obj = loi->ref("Obj");
    Obj* net = obj ? obj->ref("Net") : nullptr;
    return net ? net->name() : "";
}

// ---------------------------------------------------------------- handles

static Obj* new_iter(const std::vector<Obj*>& items, size_t pos)
{
    Obj* it = make("LayoutObjInstanceIter", nullptr);
    it->items = items;
    it->pos = pos;
    return it;
}

static Obj* new_collection(const std::vector<Obj*>& items)
{
    Obj* col = make("LayoutObjInstanceCollection", nullptr);
    col->items = items;
    return col;
}

static Obj* hand_out(Obj* loi) { return clone(loi, nullptr); }

static Obj* new_context(Obj* top, const Path& path)
{
    Obj* ctx = make("LayoutInstanceContext", nullptr);
    ctx->r["Top"] = top;
    auto& ids = ctx->v["ContextIds"];
    for (Obj* ci : path) ids.push_back((double)ci->id);
    return ctx;
}

static Obj* layout_instance(void* h, const char* fn) { return need(h, fn, "LayoutInstance"); }
static Obj* loi_of(void* h, const char* fn) { return need(h, fn, "LayoutObjInstance"); }

// A live context and its cell instances, else an Error naming fn.
static Obj* context_of(void* h, const char* fn, Path& path)
{
    Obj* ctx = need(h, fn, "LayoutInstanceContext");
    if (ctx && (!ctx->ref("Top") || !path_of(ctx, path))) {
        error(std::string(fn) + ": the context's layout or cell instances are deleted");
        return nullptr;
    }
    return ctx;
}

static std::vector<Obj*> live_items(Obj* li)
{
    std::vector<Obj*> out;
    for (Obj* e : li->items)
        if (alive(e)) out.push_back(e);
    return out;
}

// ---------------------------------------------------------------- layout instance

EXPORT void* EDBLayout_GetLayoutInstance(void* h)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_GetLayoutInstance", "Layout");
    if (!layout) return nullptr;
    Obj* li = make("LayoutInstance", nullptr);
    li->r["Layout"] = layout;
    li->items = flatten_layout(layout);
    return li;
}

DELETE_FN(EDBLayoutInstance_Delete)

// Takes a new snapshot of the layout (with or without force: the stand-in keeps nothing else to refresh).
EXPORT void EDBLayoutInstance_Refresh(void* hLayout, void* h, int32_t force)
{
    LOCK;
    Obj* li = layout_instance(h, "EDBLayoutInstance_Refresh");
    Obj* layout = li ? li->ref("Layout") : nullptr;
    if (li && !layout) error("EDBLayoutInstance_Refresh: the layout is deleted");
    if (layout) li->items = flatten_layout(layout);
}

EXPORT double EDBLayoutInstance_GetTolerance(void* h) { LOCK; return layout_instance(h, "EDBLayoutInstance_GetTolerance") ? kResolution : 0; }

EXPORT void EDBLayoutInstance_BeginEnd(void* h, void** begin, void** end)
{
    LOCK;
    Obj* li = layout_instance(h, "EDBLayoutInstance_BeginEnd");
    std::vector<Obj*> items = li ? li->items : std::vector<Obj*>();
    if (begin) *begin = li ? new_iter(items, 0) : nullptr;
    if (end) *end = li ? new_iter(items, items.size()) : nullptr;
}

// Layer and net filters of the iterators and finds: names, since placed objects sit in other layouts.
struct Filter {
    bool byLayer = false, byNet = false;
    std::string layer;
    std::set<std::string> nets;
    Filter(void* hLayer, void** hNets, int32_t count)
    {
        if (Obj* l = live(hLayer)) { byLayer = true; layer = l->name(); }
        if (hNets && count > 0) {
            byNet = true;
            for (Obj* n : handles(hNets, count)) nets.insert(n->name());
        }
    }
    bool pass(const Obj* loi) const
    {
        if (byNet && !nets.count(net_name(loi))) return false;
        if (!byLayer) return true;
        auto ls = obj_layers(loi->ref("Obj"));
        return std::find(ls.begin(), ls.end(), layer) != ls.end();
    }
};

EXPORT bool EDBLayoutInstance_FindLayoutObjInstance(void* h, void* hPoly, void* hLayer, void** hNets, int32_t count,
                                                    int32_t checkFull, void** full, void** partial)
{
    LOCK;
    const char* fn = "EDBLayoutInstance_FindLayoutObjInstance";
    Obj* li = layout_instance(h, fn);
    Obj* poly = li ? need(hPoly, fn, "PolygonData") : nullptr;
    if (hLayer && !need(hLayer, fn, "Layer")) poly = nullptr;
    std::vector<Obj*> inFull, inPartial;
    if (poly) {
        Shape region = poly_shape(poly);
        Box rb;
        rb.add(region);
        Filter filter(hLayer, hNets, count);
        for (Obj* e : live_items(li)) {
            if (!filter.pass(e)) continue;
            bool any = false, all = true;
            for (auto& g : geos(e, filter.layer)) {
                Box gb;
                gb.add(g.shape);
                bool meets = gb.meets(rb) && touch(g.shape, region);
                any = any || meets;
                all = all && meets && inside(g.shape, region);
            }
            if (!any) continue;
            if (all || !checkFull) inFull.push_back(e);
            else inPartial.push_back(e);
        }
    }
    if (full) *full = li ? new_collection(inFull) : nullptr;
    if (partial) *partial = li ? new_collection(inPartial) : nullptr;
    return poly != nullptr;
}

// The snapshot's entry for the instance given (or the instance itself when the snapshot lacks it).
static Obj* entry_for(Obj* li, Obj* loi)
{
    for (Obj* e : li->items)
        if (same_inst(e, loi)) return e;
    return loi;
}

EXPORT void* EDBLayoutInstance_GetTouchingObjects(void* h, void* hLoi)
{
    LOCK;
    Obj* li = layout_instance(h, "EDBLayoutInstance_GetTouchingObjects");
    Obj* loi = li ? loi_of(hLoi, "EDBLayoutInstance_GetTouchingObjects") : nullptr;
    if (!loi) return nullptr;
    std::vector<Geo> mine = geos(loi);
    std::vector<Obj*> out;
    for (Obj* e : live_items(li))
        if (!same_inst(e, loi) && touching(mine, geos(e))) out.push_back(e);
    return new_collection(out);
}

EXPORT void* EDBLayoutInstance_GetConnectedObjects(void* h, void* hLoi)
{
    LOCK;
    Obj* li = layout_instance(h, "EDBLayoutInstance_GetConnectedObjects");
    Obj* loi = li ? loi_of(hLoi, "EDBLayoutInstance_GetConnectedObjects") : nullptr;
    if (!loi) return nullptr;
    std::string net = net_name(loi);
    std::vector<Obj*> all = live_items(li), out;
    std::vector<std::vector<Geo>> g(all.size());
    std::vector<bool> reached(all.size(), false);
    std::vector<std::vector<Geo>> todoGeos{geos(loi)};
    for (size_t i = 0; i < all.size(); ++i) {
        if (net.empty() || net_name(all[i]) != net || same_inst(all[i], loi)) { reached[i] = true; continue; }
        g[i] = geos(all[i]);
    }
    while (!todoGeos.empty()) {
        std::vector<Geo> cur = todoGeos.back();
        todoGeos.pop_back();
        for (size_t i = 0; i < all.size(); ++i)
            if (!reached[i] && touching(cur, g[i])) {
                reached[i] = true;
                out.push_back(all[i]);
                todoGeos.push_back(g[i]);
            }
    }
    std::vector<Obj*> ordered;
    for (Obj* e : all)
        if (std::find(out.begin(), out.end(), e) != out.end()) ordered.push_back(e);
    return new_collection(ordered);
}

// The context names the cell instances on the way down, outermost first.
EXPORT void* EDBLayoutInstance_GetLayoutObjInstanceByLayoutObj(void* h, void* hObj, const char* context)
{
    LOCK;
    const char* fn = "EDBLayoutInstance_GetLayoutObjInstanceByLayoutObj";
    Obj* li = layout_instance(h, fn);
    Obj* obj = li ? need(hObj, fn) : nullptr;
    if (!obj) return nullptr;
    Obj* layout = li->ref("Layout");
    Path path;
    for (const std::string& name : block_list(context)) {
        Obj* found = nullptr;
        for (Obj* ci : kids(layout, "CellInstance"))
            if (ci->name() == name) found = ci;
        if (!found) return nullptr;
        path.push_back(found);
        layout = found->ref("ReferenceLayout");
    }
    Obj* probe = new_loi(obj, path, li->ref("Layout"));
    Obj* e = entry_for(li, probe);
    Obj* found = e != probe && alive(e) ? hand_out(e) : nullptr;
    kill(probe);
    return found;
}

// ---------------------------------------------------------------- collections and iterators

DELETE_FN(EDBLayoutObjInstanceCollection_Delete)

EXPORT void EDBLayoutObjInstanceCollection_BeginEnd(void* h, void** begin, void** end)
{
    LOCK;
    Obj* col = need(h, "EDBLayoutObjInstanceCollection_BeginEnd", "LayoutObjInstanceCollection");
    if (begin) *begin = col ? new_iter(col->items, 0) : nullptr;
    if (end) *end = col ? new_iter(col->items, col->items.size()) : nullptr;
}

EXPORT void EDBLayoutObjInstanceIter_Delete(void* h, int32_t isIndexMap) { LOCK; if (Obj* o = live(h)) kill(o); }

EXPORT void* EDBLayoutObjInstanceIter_Clone(void* h, int32_t isIndexMap)
{
    LOCK;
    Obj* it = need(h, "EDBLayoutObjInstanceIter_Clone", "LayoutObjInstanceIter");
    return it ? new_iter(it->items, it->pos) : nullptr;
}

// Hands out the instance at the iterator's place that passes the filters and moves the iterator past it, in
// place; null at the end.
EXPORT void* EDBLayoutObjInstanceIter_MoveNext(void* h, void* hEnd, void* hLayer, void** hNets, int32_t count,
                                               int32_t isIndexMap)
{
    LOCK;
    Obj* it = need(h, "EDBLayoutObjInstanceIter_MoveNext", "LayoutObjInstanceIter");
    if (!it) return nullptr;
    Obj* end = live(hEnd);
    size_t limit = std::min(it->items.size(), end ? end->pos : it->items.size());
    Filter filter(hLayer, hNets, count);
    while (it->pos < limit) {
        Obj* e = it->items[it->pos++];
        if (alive(e) && filter.pass(e)) return hand_out(e);
    }
    return nullptr;
}

// ---------------------------------------------------------------- object instances

DELETE_FN(EDBLayoutObjInstance_Delete)

EXPORT bool EDBLayoutObjInstance_GetLayers(void* h, LongVecCb cb)
{
    LOCK;
    Obj* loi = loi_of(h, "EDBLayoutObjInstance_GetLayers");
    std::vector<Obj*> layers;
    Obj* obj = loi ? loi->ref("Obj") : nullptr;
    if (obj)
        for (const std::string& name : obj_layers(obj))
            if (Obj* l = layer_obj(loi->ref("Top"), ancestor(obj, "Layout"), name)) layers.push_back(l);
    ret_objs(cb, layers);
    return loi != nullptr;
}

static std::string layer_filter(void* hLayer, const char* fn, bool& ok)
{
    ok = true;
    if (!hLayer) return "";
    Obj* l = need(hLayer, fn, "Layer");
    ok = l != nullptr;
    return l ? l->name() : "";
}

EXPORT void EDBLayoutObjInstance_GetGeometry(void* h, void* hLayer, int32_t placed, int32_t applyNeg, LongVecCb cb)
{
    LOCK;
    const char* fn = "EDBLayoutObjInstance_GetGeometry";
    Obj* loi = loi_of(h, fn);
    bool ok;
    std::string layer = loi ? layer_filter(hLayer, fn, ok) : "";
    std::vector<Obj*> polys;
    if (loi && ok)
        for (auto& g : geos(loi, layer, !placed, applyNeg != 0)) polys.push_back(poly_make(g.shape));
    ret_objs(cb, polys);
}

EXPORT void* EDBLayoutObjInstance_GetLayoutObj(void* h) { LOCK; Obj* loi = loi_of(h, "EDBLayoutObjInstance_GetLayoutObj"); return loi ? loi->ref("Obj") : nullptr; }

EXPORT bool EDBLayoutObjInstance_GetContext(void* h, StrCb cb)
{
    LOCK;
    Obj* loi = loi_of(h, "EDBLayoutObjInstance_GetContext");
    Path path;
    std::vector<std::string> names;
    if (loi && path_of(loi, path))
        for (Obj* ci : path) names.push_back(ci->name());
    ret_str(cb, list_xml(names));
    return loi != nullptr;
}

EXPORT void* EDBLayoutObjInstance_GetLayoutInstanceContext(void* h)
{
    LOCK;
    Obj* loi = loi_of(h, "EDBLayoutObjInstance_GetLayoutInstanceContext");
    Path path;
    if (!loi || !loi->ref("Top") || !path_of(loi, path)) return nullptr;
    return new_context(loi->ref("Top"), path);
}

// Local: in the object's own layout; else placed in the top layout. Without geometry the box is left as given.
EXPORT void EDBLayoutObjInstance_GetBBox(void* h, int32_t local, double* llx, double* lly, double* urx, double* ury)
{
    LOCK;
    Obj* loi = loi_of(h, "EDBLayoutObjInstance_GetBBox");
    Box b = loi ? box_of(geos(loi, "", local != 0)) : Box();
    if (!b.ok()) return;
    *llx = b.llx; *lly = b.lly; *urx = b.urx; *ury = b.ury;
}

// ---------------------------------------------------------------- geometries

static std::string material_of(Obj* obj, Obj* layer, bool neg)
{
    if (neg) return layer ? layer->str("FillMaterial") : "";
    if (obj->kind == "Primitive" && obj->num("HfssProp") && !obj->str("HfssMaterial").empty()) return obj->str("HfssMaterial");
    if (obj->kind == "PadstackInstance") {
        Obj* data = def_data(obj);
        if (data && !data->str("Material").empty()) return data->str("Material");
    }
    return layer ? layer->str("Material") : "";
}

EXPORT void* EDBLayoutObjInstance_GetLayoutInstanceGeometry(void* h, void* hLayer)
{
    LOCK;
    const char* fn = "EDBLayoutObjInstance_GetLayoutInstanceGeometry";
    Obj* loi = loi_of(h, fn);
    bool ok;
    std::string only = loi ? layer_filter(hLayer, fn, ok) : "";
    if (!loi || !ok) return nullptr;
    Obj* col = make("LayoutObjInstanceGraphics", nullptr);
    Obj* obj = loi->ref("Obj");
    if (!obj || !alive(loi)) return col;
    for (const std::string& name : obj_layers(obj)) {
        if (!only.empty() && name != only) continue;
        Obj* layer = layer_obj(loi->ref("Top"), ancestor(obj, "Layout"), name);
        std::vector<Geo> plain = geos(loi, name), applied = geos(loi, name, false, true);
        if (plain.empty()) continue;
        for (size_t i = 0; i < plain.size(); ++i) {
            Obj* g = make("LayoutObjInstanceGeometry", col, 0);
            g->s["Layer"] = name;
            g->d["Negative"] = plain[i].negative;
            g->d["Color"] = layer ? layer->num("Color") : 0;
            g->s["Material"] = material_of(obj, layer, plain[i].negative);
            g->r["Plain"] = poly_make(plain[i].shape, g);
            g->r["Applied"] = poly_make(i < applied.size() ? applied[i].shape : plain[i].shape, g);
        }
        Obj* g3 = make("LayoutObjInstanceGeometry", col, 1);
        g3->s["Layer"] = name;
        g3->d["Negative"] = plain[0].negative;
        g3->d["Color"] = layer ? layer->num("Color") : 0;
        g3->s["Material"] = material_of(obj, layer, plain[0].negative);
        g3->d["Z0"] = lower_elev(layer);
        g3->d["Z1"] = lower_elev(layer) + thickness(layer);
        for (auto& g : plain) poly_make(g.shape, g3);
    }
    return col;
}

DELETE_FN(EDBLayoutObjInstanceGraphics_Delete)

EXPORT void* EDBLayoutObjInstanceGeometry_Begin(void* hCol, void* hLayer)
{
    LOCK;
    Obj* col = need(hCol, "EDBLayoutObjInstanceGeometry_Begin", "LayoutObjInstanceGraphics");
    if (!col) return nullptr;
    Obj* it = make("Iterator", nullptr);
    it->items = kids(col, "LayoutObjInstanceGeometry");
    return it;
}

EXPORT void* EDBLayoutObjInstanceGeometryIter_GetGeometry(void* hCol, void* h)
{
    LOCK;
    Obj* it = need(h, "EDBLayoutObjInstanceGeometryIter_GetGeometry", "Iterator");
    while (it && it->pos < it->items.size() && it->items[it->pos]->dead) ++it->pos;
    return it && it->pos < it->items.size() ? it->items[it->pos] : nullptr;
}

// Steps the iterator in place and returns it.
EXPORT void* EDBLayoutObjInstanceGeometryIter_MoveNext(void* hCol, void* h)
{
    LOCK;
    Obj* it = need(h, "EDBLayoutObjInstanceGeometryIter_MoveNext", "Iterator");
    if (it && it->pos < it->items.size()) ++it->pos;
    return it;
}

DELETE_FN(EDBLayoutObjInstanceGeometryIter_Delete)

static Obj* geometry(void* h, const char* fn) { return need(h, fn, "LayoutObjInstanceGeometry"); }

EXPORT int32_t EDBLayoutObjInstanceGeometry_GetType(void* h) { LOCK; Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_GetType"); return g ? g->type : -1; }
EXPORT bool EDBLayoutObjInstanceGeometry_IsNegative(void* h) { LOCK; Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_IsNegative"); return g && g->num("Negative"); }

EXPORT bool EDBLayoutObjInstanceGeometry_GetMaterial(void* hLoi, void* h, void* hLayer, StrCb cb)
{
    LOCK;
    Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_GetMaterial");
    std::string m = g ? g->str("Material") : "";
    ret_str(cb, m);
    return !m.empty();
}

EXPORT uint32_t EDBLayoutObjInstanceGeometry_GetColor(void* hLoi, void* h, void* hLayer)
{
    LOCK;
    Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_GetColor");
    return g ? (uint32_t)g->num("Color") : 0;
}

EXPORT void* EDBLayoutObjInstanceGeometry_GetPolygonData(void* hLoi, void* h, int32_t applyNeg)
{
    LOCK;
    Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_GetPolygonData");
    if (g && g->type != 0) { error("EDBLayoutObjInstanceGeometry_GetPolygonData: the geometry is not 2D"); return nullptr; }
    return g ? poly_copy(g->ref(applyNeg ? "Applied" : "Plain")) : nullptr;
}

EXPORT void* EDBLayoutObjInstanceGeometry_GetTesselationData(void* hLoi, void* h)
{
    LOCK;
    Obj* g = geometry(h, "EDBLayoutObjInstanceGeometry_GetTesselationData");
    if (g && g->type != 1) { error("EDBLayoutObjInstanceGeometry_GetTesselationData: the geometry is not 3D"); return nullptr; }
    if (!g) return nullptr;
    std::vector<double> tri;
    for (Obj* poly : kids(g, "PolygonData")) {
        Obj* t = tess_prism(poly_shape(poly), g->num("Z0"), g->num("Z1"));
        tri.insert(tri.end(), t->v["T"].begin(), t->v["T"].end());
        kill(t);
    }
    return tess_make(tri);
}

// ---------------------------------------------------------------- contexts

DELETE_FN(EDBLayoutInstanceContext_Delete)

EXPORT void* EDBLayoutInstanceContext_GetLayout(void* h)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetLayout", path);
    return ctx ? inner_layout(ctx->ref("Top"), path) : nullptr;
}

EXPORT void EDBLayoutInstanceContext_GetName(void* h, StrCb cb)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetName", path);
    Obj* cell = ctx ? ancestor(ctx->ref("Top"), "Cell") : nullptr;
    ret_str(cb, !ctx ? "" : path.empty() ? (cell ? cell->name() : "") : path.back()->name());
}

// The box of every object in the context: in the context's layout (local) or placed in the top layout.
EXPORT void EDBLayoutInstanceContext_GetBBox(void* h, int32_t local, double* llx, double* lly, double* urx, double* ury)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetBBox", path);
    Box b;
    if (ctx)
        for (Obj* e : flatten_layout(ctx->ref("Top"), path)) {
            Path inner;
            path_of(e, inner);
            for (auto& g : local_geos(e->ref("Obj"))) {
                place(g.shape, inner, local ? path.size() : 0);
                b.add(g.shape);
            }
            kill(e);
        }
    bool ok = b.ok();
    *llx = ok ? b.llx : 0; *lly = ok ? b.lly : 0; *urx = ok ? b.urx : 0; *ury = ok ? b.ury : 0;
}

static bool black_box(Obj* ci)
{
    Obj* cell = ancestor(ci->ref("ReferenceLayout"), "Cell");
    return cell && cell->num("BlackBox");
}

EXPORT bool EDBLayoutInstanceContext_IsTopOrBlackBox(void* h)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_IsTopOrBlackBox", path);
    return ctx && (path.empty() || black_box(path.back()));
}

// The nearest context up from this one (itself included) that is the top or a black box.
EXPORT void* EDBLayoutInstanceContext_GetTopOrBlackBox(void* h)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetTopOrBlackBox", path);
    if (!ctx) return nullptr;
    while (!path.empty() && !black_box(path.back())) path.pop_back();
    return new_context(ctx->ref("Top"), path);
}

static bool is_3d(Obj* ci) { return ci->num("Is3DPlacement") != 0; }

// The elevation of the cell instance's placement layer in the layout it sits in: its top, its bottom when
// mirrored.
static double placement_elev(Obj* ci)
{
    Obj* layer = layout_layer(ci->owner, ci->str("PlacementLayer"));
    if (!layer) return 0;
    return lower_elev(layer) + (ci->num("Mirror") ? 0 : thickness(layer));
}

EXPORT void EDBLayoutInstanceContext_GetPlacementElevation(void* h, double* el)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetPlacementElevation", path);
    double z = 0;
    if (ctx)
        for (Obj* ci : path) z += placement_elev(ci);
    if (el) *el = z;
}

// Local: the context's own cell instance; else any on the way down.
EXPORT bool EDBLayoutInstanceContext_Is3DPlacement(void* h, int32_t local)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_Is3DPlacement", path);
    if (!ctx || path.empty()) return false;
    if (local) return is_3d(path.back());
    return std::any_of(path.begin(), path.end(), is_3d);
}

using M4 = std::array<double, 16>;

static M4 mul(const M4& a, const M4& b)
{
    M4 m{};
    for (int i = 0; i < 4; ++i)
        for (int j = 0; j < 4; ++j)
            for (int k = 0; k < 4; ++k) m[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
    return m;
}

// A 3D-placed cell instance's matrix (instances.cpp's texts): p goes to offset + R(axis, angle) (p - anchor).
static M4 placement_3d(Obj* ci)
{
    auto at = [ci](const char* key, double dflt) { return text_num(ci, std::string("3D.") + key, dflt); };
    double ax = at("AxisToX", 0) - at("AxisFromX", 0), ay = at("AxisToY", 0) - at("AxisFromY", 0);
    double az = at("AxisToZ", 1) - at("AxisFromZ", 0), len = std::sqrt(ax * ax + ay * ay + az * az);
    if (len == 0) { ax = ay = 0; az = len = 1; }
    ax /= len; ay /= len; az /= len;
    double c = std::cos(at("Angle", 0)), s = std::sin(at("Angle", 0)), k = 1 - c;
    double r[9] = {c + ax * ax * k, ax * ay * k - az * s, ax * az * k + ay * s,
                   ay * ax * k + az * s, c + ay * ay * k, ay * az * k - ax * s,
                   az * ax * k - ay * s, az * ay * k + ax * s, c + az * az * k};
    double anchor[3] = {at("AnchorX", 0), at("AnchorY", 0), at("AnchorZ", 0)};
    double offset[3] = {at("OffsetX", 0), at("OffsetY", 0), at("OffsetZ", 0)};
    M4 m{};
    for (int i = 0; i < 3; ++i) {
        for (int j = 0; j < 3; ++j) m[i * 4 + j] = r[i * 3 + j];
        m[i * 4 + 3] = offset[i] - (r[i * 3] * anchor[0] + r[i * 3 + 1] * anchor[1] + r[i * 3 + 2] * anchor[2]);
    }
    m[15] = 1;
    return m;
}

// The chain of placements: a 2D placement with its placement elevation as z, or the 3D placement.
static M4 context_matrix(const Path& path)
{
    M4 m{1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1};
    for (Obj* ci : path) {
        Xform2 t = placement(ci);
        P2 o = t.apply({0, 0}), x = t.apply({1, 0}), y = t.apply({0, 1});
        M4 level{x.x - o.x, y.x - o.x, 0, o.x, x.y - o.y, y.y - o.y, 0, o.y, 0, 0, 1, placement_elev(ci), 0, 0, 0, 1};
        m = mul(m, is_3d(ci) ? placement_3d(ci) : level);
    }
    return m;
}

// The inverse of an affine matrix; false when singular.
static bool invert(const M4& m, M4& inv)
{
    double a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], h = m[9], i = m[10];
    double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
    if (std::fabs(det) < 1e-300) return false;
    double r[9] = {(e * i - f * h) / det, (c * h - b * i) / det, (b * f - c * e) / det,
                   (f * g - d * i) / det, (a * i - c * g) / det, (c * d - a * f) / det,
                   (d * h - e * g) / det, (b * g - a * h) / det, (a * e - b * d) / det};
    inv = M4{};
    for (int row = 0; row < 3; ++row) {
        for (int col = 0; col < 3; ++col) inv[row * 4 + col] = r[row * 3 + col];
        inv[row * 4 + 3] = -(r[row * 3] * m[3] + r[row * 3 + 1] * m[7] + r[row * 3 + 2] * m[11]);
    }
    inv[15] = 1;
    return true;
}

// From the context's layout to the top layout.
EXPORT void* EDBLayoutInstanceContext_GetTransformation(void* h)
{
    LOCK;
    Path path;
    Obj* ctx = context_of(h, "EDBLayoutInstanceContext_GetTransformation", path);
    return ctx ? xform3d_make(context_matrix(path).data()) : nullptr;
}

// From this context's layout to the other's; false when the other's placement cannot be undone.
EXPORT bool EDBLayoutInstanceContext_GetTransformationBetweenContexts(void* h, void* hOther, void** trans)
{
    LOCK;
    const char* fn = "EDBLayoutInstanceContext_GetTransformationBetweenContexts";
    Path path, other;
    Obj* a = context_of(h, fn, path);
    Obj* b = a ? context_of(hOther, fn, other) : nullptr;
    if (trans) *trans = nullptr;
    M4 inv;
    if (!b || !invert(context_matrix(other), inv)) return false;
    if (trans) *trans = xform3d_make(mul(inv, context_matrix(path)).data());
    return true;
}

// ---------------------------------------------------------------- cell operations

static std::vector<Obj*> own_objects(Obj* layout)
{
    std::vector<Obj*> out;
    for (Obj* c : kids(layout, ""))
        if (obj_type(c) == OT_Primitive || obj_type(c) == OT_PadstackInstance) out.push_back(c);
    return out;
}

static bool is_void(Obj* o) { return o->kind == "Primitive" && o->num("IsVoid") && o->ref("Owner"); }

// A copy of o in the layout `to`: its references into the old layout point at the copies (nets by `copies`),
// other references into the old layout are dropped.
static Obj* copy_into(Obj* o, Obj* to, std::map<Obj*, Obj*>& copies)
{
    Obj* from = ancestor(o, "Layout");
    Obj* c = clone(o, to);
    for (auto it = c->r.begin(); it != c->r.end();) {
        Obj* target = it->second;
        if (!target || ancestor(target, "Layout") != from) { ++it; continue; }
        if (copies.count(target)) { it->second = copies[target]; ++it; }
        else it = c->r.erase(it);
    }
    copies[o] = c;
    return c;
}

EXPORT void* EDBCell_CutOut(void* hCell, void** hInc, int32_t nInc, void** hClip, int32_t nClip, void* hPoly, bool clean)
{
    LOCK;
    const char* fn = "EDBCell_CutOut";
    Obj* cell = need(hCell, fn, "Cell");
    if (!cell || (hPoly && !need(hPoly, fn, "PolygonData"))) return nullptr;
    Obj* layout = layout_of_cell(cell);
    Obj* db = ancestor(cell, "Database");
    std::string name = cell->name() + "_cutout";
    for (int n = 2; find_kid(db, "Cell", name); ++n) name = cell->name() + "_cutout" + std::to_string(n);
    Obj* newCell = static_cast<Obj*>(EDBCell_Create(db, cell->type, name.c_str()));
    Obj* out = layout_of_cell(newCell);
    if (!out) return nullptr;
    if (Obj* lc = collection_of(layout)) clone(lc, out);

    std::map<Obj*, Obj*> copies; // old object -> its copy
    std::set<Obj*> inc, clip;
    for (Obj* n : handles(hInc, nInc)) inc.insert(n);
    for (Obj* n : handles(hClip, nClip)) clip.insert(n);
    for (Obj* n : kids(layout, "Net"))
        if (inc.count(n) || clip.count(n)) copies[n] = static_cast<Obj*>(EDBNet_Create(out, n->name().c_str()));

    bool cut = hPoly != nullptr;
    Shape region = cut ? poly_shape(live(hPoly)) : Shape();
    double sliver = clean && cut ? 1e-6 * shape_area(region) : 0;
    for (Obj* o : own_objects(layout)) {
        Obj* net = o->ref("Net");
        if (is_void(o) || !net || (!inc.count(net) && !clip.count(net))) continue;
        bool clipped = clip.count(net) != 0;
        if (cut && clipped && o->kind == "PadstackInstance") {
            if (!shape_contains(region, {value_num(o, "X"), value_num(o, "Y")})) continue;
        } else if (cut && clipped) {
            std::vector<Geo> gs = local_geos(o, "", true);
            if (gs.empty()) continue;
            for (auto& piece : shapes_bool(OpIntersect, {gs[0].shape}, {region})) {
                if (shape_area(piece) <= sliver) continue;
                Obj* p = make("Primitive", out, PT_Polygon);
                p->d["ObjType"] = OT_Primitive;
                p->s["Layer"] = o->str("Layer");
                p->r["Net"] = copies[net];
                p->r["Poly"] = poly_make(piece, p);
                if (o->num("Negative")) p->d["Negative"] = 1;
            }
            continue;
        } else if (cut) {
            bool meets = false;
            for (auto& g : local_geos(o)) meets = meets || touch(g.shape, region);
            if (!meets) continue;
        }
        copy_into(o, out, copies);
        if (o->kind == "Primitive")
            for (Obj* v : voids_of(o)) copy_into(v, out, copies);
    }
    return newCell;
}

// The instances of the cell's layout in groups of connected ones (instances without a net and earlier
// regions are left out).
static std::vector<std::vector<Obj*>> connected_groups(Obj* layout)
{
    std::vector<Obj*> all;
    for (Obj* e : flatten_layout(layout))
        if (!net_name(e).empty() && !e->ref("Obj")->num("HfssRegion")) all.push_back(e);
    std::vector<std::vector<Geo>> g;
    for (Obj* e : all) g.push_back(geos(e));
    std::vector<int> group(all.size(), -1);
    std::vector<std::vector<Obj*>> out;
    for (size_t s = 0; s < all.size(); ++s) {
        if (group[s] >= 0) continue;
        group[s] = (int)out.size();
        out.push_back({all[s]});
        for (size_t k = 0; k < out.back().size(); ++k) {
            size_t cur = std::find(all.begin(), all.end(), out.back()[k]) - all.begin();
            for (size_t i = 0; i < all.size(); ++i)
                if (group[i] < 0 && net_name(all[i]) == net_name(all[cur]) && touching(g[cur], g[i])) {
                    group[i] = group[s];
                    out.back().push_back(all[i]);
                }
        }
    }
    return out;
}

// A rectangle primitive (d["HfssRegion"], no net) around each group of connected objects, on the group's
// uppermost layer, grown by the cell's dielectric extent size (a multiple of the group's larger side when the
// extent is given as one, else a length).
EXPORT bool EDBCell_GenerateAutoHFSSRegions(void* hCell)
{
    LOCK;
    Obj* cell = need(hCell, "EDBCell_GenerateAutoHFSSRegions", "Cell");
    if (!cell) return false;
    Obj* layout = layout_of_cell(cell);
    std::vector<std::string> order;
    for (Obj* l : kids(collection_of(layout), "Layer")) order.push_back(l->name());
    for (auto& members : connected_groups(layout)) {
        Box b;
        size_t top = order.size();
        for (Obj* e : members) {
            for (auto& g : geos(e)) b.add(g.shape);
            for (const std::string& l : obj_layers(e->ref("Obj")))
                top = std::min(top, (size_t)(std::find(order.begin(), order.end(), l) - order.begin()));
        }
        if (!b.ok() || top >= order.size()) continue;
        double size = cell->num("Ext.DielSize");
        double grow = cell->num("Ext.DielSizePer", 1) ? size * std::max(b.urx - b.llx, b.ury - b.lly) : size;
        Obj* rect = static_cast<Obj*>(EDBRect_Create(layout, order[top].c_str(), nullptr));
        if (!rect) return false;
        EDBRect_SetParameters(rect, LowerLeftUpperRight, b.llx - grow, b.lly - grow, b.urx + grow, b.ury + grow, 0, 0);
        rect->d["HfssRegion"] = 1;
    }
    return true;
}

// A box around each padstack instance of the net.
EXPORT void EDBCell_GenerateViaSmartBox(void* hCell, const char* netName, LongVecCb cb)
{
    LOCK;
    Obj* cell = need(hCell, "EDBCell_GenerateViaSmartBox", "Cell");
    std::vector<Obj*> boxes;
    Obj* layout = cell ? layout_of_cell(cell) : nullptr;
    for (Obj* inst : kids(layout, "PadstackInstance")) {
        Obj* net = inst->ref("Net");
        if (!net || net->name() != cstr(netName)) continue;
        Box b = box_of(local_geos(inst));
        if (b.ok()) boxes.push_back(poly_make(ring_box(b.llx, b.lly, b.urx, b.ury)));
    }
    ret_objs(cb, boxes);
}

// ---------------------------------------------------------------- database scaling

static void scale_text(Obj* o, const std::string& key, double f)
{
    auto it = o->s.find(key);
    if (it == o->s.end() || it->second.empty()) return;
    double x;
    it->second = evaluate(it->second, nullptr, x) ? fmt(x * f) : "(" + it->second + ")*" + fmt(f);
}

static void scale_obj(Obj* o, double f)
{
    if (o->kind == "PolygonData") {
        auto& xs = o->v["X"];
        auto& ys = o->v["Y"];
        for (size_t i = 0; i < xs.size(); ++i) {
            xs[i] *= f; // a point's x, or an arc marker's height
            if (i < ys.size() && ys[i] != DBL_MAX) ys[i] *= f;
        }
        std::vector<std::string> keys;
        for (auto& kv : o->s)
            if (kv.first.rfind("PX:", 0) == 0 || kv.first.rfind("PY:", 0) == 0) keys.push_back(kv.first);
        for (auto& k : keys) scale_text(o, k, f);
    } else if (o->kind == "Primitive") {
        for (const char* k : {"V:P1", "V:P2", "V:P3", "V:P4", "V:CornerRadius", "V:Width", "V:X", "V:Y", "V:Radius"}) scale_text(o, k, f);
        for (const char* k : {"MidSX", "MidSY", "MidEX", "MidEY"})
            if (o->d.count(k)) o->d[k] *= f;
    } else if (o->kind == "PadstackInstance") {
        for (const char* k : {"X", "Y", "HoleDiameter", "BackDrill.Top.Depth", "BackDrill.Top.Diameter",
                              "BackDrill.Bottom.Depth", "BackDrill.Bottom.Diameter"}) scale_text(o, k, f);
    } else if (o->kind == "Terminal") {
        for (const char* k : {"X", "Y", "PP.DeembedLength"}) scale_text(o, k, f);
    } else if (o->kind == "Edge") {
        for (const char* k : {"X", "Y"})
            if (o->d.count(k)) o->d[k] *= f;
    } else if (o->kind == "Layer") {
        scale_text(o, "Thickness", f);
        scale_text(o, "LowerElev", f);
    } else if (o->kind == "Structure3D") {
        scale_text(o, "Thickness", f);
    } else if (o->kind == "McadModel") {
        for (const char* k : {"OriginX", "OriginY", "OriginZ"}) o->d[k] *= f;
    }
    if (obj_type(o) == OT_Group || obj_type(o) == OT_CellInstance) {
        scale_text(o, "XOffset", f);
        scale_text(o, "YOffset", f);
        for (const char* k : {"Anchor", "AxisFrom", "AxisTo", "Offset"})
            for (const char* axis : {"X", "Y", "Z"}) scale_text(o, std::string("3D.") + k + axis, f);
    }
    for (Obj* c : o->children) scale_obj(c, f);
}

// Multiplies the coordinates and lengths of every layout of the database.
EXPORT int32_t EDB_Scale(void* hdb, double factor)
{
    LOCK;
    QUIET;
    Obj* db = need(hdb, "EDB_Scale", "Database");
    if (!db || !(factor > 0) || !std::isfinite(factor)) return 0;
    for (Obj* cell : kids(db, "Cell"))
        if (Obj* layout = layout_of_cell(cell)) scale_obj(layout, factor);
    return 1;
}
