// Stand-in for the native engine library EDBCWrapper (see README.md): primitives (Cell/Primitive/Primitive.cs),
// rectangles, paths, polygons, text and board bend definitions (Rectangle.cs, Path.cs, Polygon.cs, Text.cs,
// BoardBendDef.cs), and from Cell/Layout.cs the expanded extent of nets, the zone primitives and the board
// bends.
//
// A primitive is a "Primitive" child of the layout, d["ObjType"] = LayoutObjType.Primitive, type =
// PrimitiveType, s["Layer"] the name of a layer of the layout's stackup, r["Net"] its net (none for text).
// Flags: d["Negative"], d["Zone"] with d["ZoneId"], d["HfssProp"] with s["HfssMaterial"] and
// d["HfssSolveInside"]. A void has r["Owner"] = the primitive it cuts and d["IsVoid"].
// Every parameter is kept as a Value's text under a key "V:<name>" (evaluated in the cell's variable server):
// - rectangle: d["RectRep"] (RectangleRepresentationType), V:P1..V:P4, V:CornerRadius, V:Rotation (radians);
// - path: V:Width, V:MiterRatio, d["EndCap1"], d["EndCap2"] (PathEndCapStyle), d["Corner"] (PathCornerStyle),
//   r["CenterLine"] and r["Clip"] (copies of the polygon data given, kept as children) with d["KeepInside"];
// - polygon: r["Poly"] (a copy of the polygon data given, kept as a child);
// - text: V:X, V:Y, s["Text"];
// - board bend definition: r["Boundary"] (its zone primitive), d["MidSX"], d["MidSY"], d["MidEX"], d["MidEY"],
//   V:Radius, V:Angle (radians).
// Outlines are computed from these: a rectangle with its corner arcs, rotated about its centre; a path is its
// centre line widened by the width (Boost.Geometry's buffer through geometry.cpp), clipped by its clip polygon
// when an end cap is Clipped; a board bend definition has its zone primitive's outline.
#include <algorithm>
#include <cfloat>
#include <cmath>

#include "geometry.h"

enum PrimType { PT_Rectangle = 0, PT_Circle = 1, PT_Polygon = 2, PT_Path = 3, PT_Bondwire = 4, PT_Text = 6,
                PT_BoardBendDef = 8, PT_Invalid = 9 };
enum RectRep { CenterWidthHeight = 1, LowerLeftUpperRight = 2 };
enum EndCap { CapClipped = 3 };
enum { OT_Primitive = 0 };

static const char* kRectKeys[6] = {"V:P1", "V:P2", "V:P3", "V:P4", "V:CornerRadius", "V:Rotation"};

// A live primitive (of that PrimitiveType when type >= 0), else an Error naming fn.
static Obj* prim(void* h, const char* fn, int32_t type = -1)
{
    Obj* o = need(h, fn, "Primitive");
    if (o && type >= 0 && o->type != type) {
        error(std::string(fn) + ": the primitive is not of type " + std::to_string(type));
        return nullptr;
    }
    return o;
}

static void put_num(Obj* o, const std::string& key, double x) { o->s[key] = fmt(x); }

static Obj* create_prim(void* hLayout, const char* fn, const char* layerName, void* hNet, int32_t type)
{
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return nullptr;
    std::string layer = cstr(layerName);
    if (!layout_layer(layout, layer)) { error(std::string(fn) + ": the layout has no layer " + layer); return nullptr; }
    Obj* net = hNet ? need(hNet, fn, "Net") : nullptr;
    if (hNet && !net) return nullptr;
    if (net && ancestor(net, "Layout") != layout) { error(std::string(fn) + ": the net " + net->name() + " is in another layout"); return nullptr; }
    Obj* p = make("Primitive", layout, type);
    p->d["ObjType"] = OT_Primitive;
    p->s["Layer"] = layer;
    if (net) p->r["Net"] = net;
    return p;
}

// Replaces the polygon data kept under key by a copy of hPoly (a child of o).
static bool keep_poly(Obj* o, const std::string& key, void* hPoly, const char* fn)
{
    Obj* poly = need(hPoly, fn, "PolygonData");
    if (!poly) return false;
    kill(o->ref(key));
    o->r[key] = poly_copy(poly, o);
    return true;
}

// ---------------------------------------------------------------- outlines

static Ring ring_reverse(const Ring& r)
{
    // The edge leaving vertex i of the reversed ring is the edge into vertex i, run backwards.
    Ring out;
    out.closed = r.closed;
    size_t n = r.pts.size();
    for (size_t k = 0; k < n; ++k) {
        size_t i = n - 1 - k;
        out.add(r.pts[i], -r.h[(i + n - 1) % n]);
    }
    return out;
}

// The rectangle of centre (cx, cy) and size w x h (signs ignored), its corners rounded with radius cr (at most
// half the shorter side), rotated by rot radians about its centre.
static Shape rect_shape(double cx, double cy, double w, double h, double cr, double rot)
{
    w = std::fabs(w);
    h = std::fabs(h);
    double r = std::min(std::max(cr, 0.0), std::min(w, h) / 2);
    double x0 = -w / 2, x1 = w / 2, y0 = -h / 2, y1 = h / 2;
    Shape s;
    if (r <= 0) s.outer = ring_box(x0, y0, x1, y1);
    else {
        // Each corner is a counter-clockwise quarter arc (negative height); a side shrunk to nothing drops
        // the point that would repeat.
        double sag = -r * (1 - M_SQRT1_2);
        Ring c;
        c.add({x1 - r, y0}, sag); c.add({x1, y0 + r});
        c.add({x1, y1 - r}, sag); c.add({x1 - r, y1});
        c.add({x0 + r, y1}, sag); c.add({x0, y1 - r});
        c.add({x0, y0 + r}, sag); c.add({x0 + r, y0});
        for (size_t i = 0; i < c.pts.size(); ++i) {
            P2 a = c.pts[i], b = c.pts[(i + 1) % c.pts.size()];
            if (c.h[i] == 0 && a.x == b.x && a.y == b.y) continue;
            s.outer.add(a, c.h[i]);
        }
    }
    Xform2 t;
    t.rot = rot;
    t.dx = cx;
    t.dy = cy;
    shape_transform(s, t);
    return s;
}

// The rectangle's shape from its representation and parameters.
static Shape rect_from(int32_t rep, const double p[6])
{
    if (rep == LowerLeftUpperRight)
        return rect_shape((p[0] + p[2]) / 2, (p[1] + p[3]) / 2, p[2] - p[0], p[3] - p[1], p[4], p[5]);
    return rect_shape(p[0], p[1], p[2], p[3], p[4], p[5]);
}

// The largest of the shapes (an empty shape for none).
static Shape largest(const std::vector<Shape>& shapes)
{
    Shape best;
    double area = -1;
    for (auto& s : shapes)
        if (shape_area(s) > area) { area = shape_area(s); best = s; }
    return best;
}

static std::vector<P2> center_points(Obj* line)
{
    if (!line) return {};
    Ring r = poly_shape(line).outer;
    r.closed = false;
    return ring_flatten(r);
}

static Shape path_outline(const std::vector<P2>& line, double width, int cap1, int cap2, int corner, double miter)
{
    if (line.empty() || width <= 0) return Shape();
    return largest(line_buffer(line, width, cap1, cap2, corner, miter > 0 ? miter : 2));
}

static Shape prim_shape(Obj* p);

static Shape path_shape(Obj* p)
{
    int cap1 = (int)p->num("EndCap1"), cap2 = (int)p->num("EndCap2");
    Shape s = path_outline(center_points(p->ref("CenterLine")), value_num(p, "V:Width"), cap1, cap2,
                           (int)p->num("Corner"), value_num(p, "V:MiterRatio"));
    Obj* clip = p->ref("Clip");
    if (!clip || (cap1 != CapClipped && cap2 != CapClipped) || s.outer.pts.empty()) return s;
    return largest(shapes_bool(p->num("KeepInside") ? OpIntersect : OpSubtract, {s}, {poly_shape(clip)}));
}

// The outline of any primitive (empty for text and for a primitive without geometry yet).
static Shape prim_shape(Obj* p)
{
    switch (p->type) {
    case PT_Rectangle: {
        double v[6];
        for (int i = 0; i < 6; ++i) v[i] = value_num(p, kRectKeys[i]);
        return rect_from((int32_t)p->num("RectRep", CenterWidthHeight), v);
    }
    case PT_Path: return path_shape(p);
    case PT_Polygon: return p->ref("Poly") ? poly_shape(p->ref("Poly")) : Shape();
    case PT_BoardBendDef: return p->ref("Boundary") ? prim_shape(p->ref("Boundary")) : Shape();
    default: return Shape();
    }
}

// A new polygon data of the shape; a hole is marked and runs clockwise.
static Obj* make_poly(Shape s, bool hole)
{
    if (hole) s.outer = ring_reverse(s.outer);
    Obj* poly = poly_make(s);
    if (hole) {
        poly->d["IsHole"] = 1;
        poly->d["Sense"] = 1;
    }
    return poly;
}

// ---------------------------------------------------------------- primitive

// A null handle is no primitive: the invalid type, without a message (Primitive.Create is handed unset handles).
EXPORT int32_t EDBPrimitive_GetPrimType(void* h)
{
    LOCK;
    if (!h) return PT_Invalid;
    Obj* p = prim(h, "EDBPrimitive_GetPrimType");
    return p ? p->type : PT_Invalid;
}

EXPORT void* EDBPrimitive_GetLayer(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_GetLayer");
    if (!p) return nullptr;
    Obj* layer = layout_layer(ancestor(p, "Layout"), p->str("Layer"));
    if (!layer) error("EDBPrimitive_GetLayer: the layout has no layer " + p->str("Layer"));
    return layer;
}

// The layer must be one of the primitive's layout (by name).
EXPORT bool EDBPrimitive_SetLayer(void* h, void* hLayer)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_SetLayer");
    Obj* layer = p ? need(hLayer, "EDBPrimitive_SetLayer", "Layer") : nullptr;
    if (!layer) return false;
    if (!layout_layer(ancestor(p, "Layout"), layer->name())) {
        error("EDBPrimitive_SetLayer: the layout has no layer " + layer->name());
        return false;
    }
    p->s["Layer"] = layer->name();
    return true;
}

GET_NUM(EDBPrimitive_GetIsNegative, bool, "Primitive", "Negative")
SET_NUM(EDBPrimitive_SetIsNegative, bool, int32_t, "Primitive", "Negative")

// The void must be another primitive of the same layout and layer that cuts no other primitive yet.
EXPORT bool EDBPrimitive_AddVoid(void* h, void* hVoid)
{
    LOCK;
    const char* fn = "EDBPrimitive_AddVoid";
    Obj* p = prim(h, fn);
    Obj* v = p ? prim(hVoid, fn) : nullptr;
    if (!v) return false;
    std::string problem;
    if (v == p) problem = "a primitive cannot be its own void";
    else if (ancestor(v, "Layout") != ancestor(p, "Layout")) problem = "the void is in another layout";
    else if (v->str("Layer") != p->str("Layer")) problem = "the void is on layer " + v->str("Layer") + ", not " + p->str("Layer");
    else if (v->ref("Owner") && v->ref("Owner") != p) problem = "the void already cuts another primitive";
    else if (p->num("IsVoid")) problem = "a void cannot have voids";
    if (!problem.empty()) { error(std::string(fn) + ": " + problem); return false; }
    v->r["Owner"] = p;
    v->d["IsVoid"] = 1;
    return true;
}

static std::vector<Obj*> voids_of(Obj* p)
{
    std::vector<Obj*> out;
    for (Obj* o : kids(ancestor(p, "Layout"), "Primitive"))
        if (o->ref("Owner") == p) out.push_back(o);
    return out;
}

EXPORT void* EDBPrimitive_begin_void(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_begin_void");
    if (!p) return nullptr;
    Obj* it = make("Iterator", nullptr);
    it->items = voids_of(p);
    return it;
}

EXPORT bool EDBPrimitive_HasVoids(void* h) { LOCK; Obj* p = prim(h, "EDBPrimitive_HasVoids"); return p && !voids_of(p).empty(); }
EXPORT bool EDBPrimitive_IsVoid(void* h) { LOCK; Obj* p = prim(h, "EDBPrimitive_IsVoid"); return p && p->num("IsVoid") && p->ref("Owner"); }
GET_REF(EDBPrimitive_GetOwner, "Primitive", "Owner")

static bool parametric_poly(Obj* poly, Obj* server)
{
    for (auto& [key, text] : poly->s)
        if ((key.rfind("PX:", 0) == 0 || key.rfind("PY:", 0) == 0) && is_parametric(text, server)) return true;
    for (Obj* c : kids(poly, "PolygonData"))
        if (parametric_poly(c, server)) return true;
    return false;
}

// True when a parameter (or a point of its polygon data) is an expression of a variable.
EXPORT bool EDBPrimitive_IsParameterized(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_IsParameterized");
    if (!p) return false;
    Obj* server = variable_server(p);
    for (auto& [key, text] : p->s)
        if (key.rfind("V:", 0) == 0 && is_parametric(text, server)) return true;
    for (Obj* c : kids(p, "PolygonData"))
        if (parametric_poly(c, server)) return true;
    return false;
}

// False (without a message) when the primitive has no HFSS properties.
EXPORT bool EDBPrimitive_GetHfssProp(void* h, StrCb material, int32_t* solveInside)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_GetHfssProp");
    ret_str(material, p ? p->str("HfssMaterial") : "");
    if (solveInside) *solveInside = p && p->num("HfssSolveInside");
    return p && p->num("HfssProp");
}

EXPORT bool EDBPrimitive_SetHfssProp(void* h, const char* material, int32_t solveInside)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_SetHfssProp");
    if (!p) return false;
    p->d["HfssProp"] = 1;
    p->s["HfssMaterial"] = cstr(material);
    p->d["HfssSolveInside"] = solveInside != 0;
    return true;
}

EXPORT bool EDBPrimitive_RemoveHfssProp(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_RemoveHfssProp");
    if (!p) return false;
    p->d.erase("HfssProp");
    p->s.erase("HfssMaterial");
    p->d.erase("HfssSolveInside");
    return true;
}

GET_NUM(EDBPrimitive_IsZonePrimitive, bool, "Primitive", "Zone")

// Rectangles, polygons and paths can be zone primitives.
EXPORT bool EDBPrimitive_MakeZonePrimitive(void* h, int32_t zoneId)
{
    LOCK;
    Obj* p = prim(h, "EDBPrimitive_MakeZonePrimitive");
    if (!p) return false;
    if (p->type != PT_Rectangle && p->type != PT_Polygon && p->type != PT_Path) {
        error("EDBPrimitive_MakeZonePrimitive: a primitive of type " + std::to_string(p->type) + " cannot be a zone primitive");
        return false;
    }
    p->d["Zone"] = 1;
    p->d["ZoneId"] = zoneId;
    return true;
}

// The outline of any primitive.
EXPORT void* EDBPrimitive_GetFastPolygon(void* h) { LOCK; Obj* p = prim(h, "EDBPrimitive_GetFastPolygon"); return p ? poly_make(prim_shape(p)) : nullptr; }

// ---------------------------------------------------------------- rectangle

EXPORT void* EDBRect_Create(void* layout, const char* layer, void* net) { LOCK; return create_prim(layout, "EDBRect_Create", layer, net, PT_Rectangle); }

EXPORT void* EDBRect_Render(double cx, double cy, double w, double h, double cr, double rot, int32_t hole)
{
    LOCK;
    return make_poly(rect_shape(cx, cy, w, h, cr, rot), hole != 0);
}

static bool rect_rep_ok(int32_t rep, const char* fn)
{
    if (rep == CenterWidthHeight || rep == LowerLeftUpperRight) return true;
    error(std::string(fn) + ": invalid rectangle representation " + std::to_string(rep));
    return false;
}

EXPORT bool EDBRect_SetParameters(void* h, int32_t rep, double p1, double p2, double p3, double p4, double cr, double rot)
{
    LOCK;
    Obj* r = prim(h, "EDBRect_SetParameters", PT_Rectangle);
    if (!r || !rect_rep_ok(rep, "EDBRect_SetParameters")) return false;
    double v[6] = {p1, p2, p3, p4, cr, rot};
    r->d["RectRep"] = rep;
    for (int i = 0; i < 6; ++i) put_num(r, kRectKeys[i], v[i]);
    return true;
}

EXPORT bool EDBRect_SetParametersValue(void* h, int32_t rep, void* p1, void* p2, void* p3, void* p4, void* cr, void* rot)
{
    LOCK;
    Obj* r = prim(h, "EDBRect_SetParametersValue", PT_Rectangle);
    if (!r || !rect_rep_ok(rep, "EDBRect_SetParametersValue")) return false;
    void* v[6] = {p1, p2, p3, p4, cr, rot};
    r->d["RectRep"] = rep;
    for (int i = 0; i < 6; ++i) set_value(r, kRectKeys[i], v[i]);
    return true;
}

EXPORT bool EDBRect_GetParameters(void* h, int32_t* rep, double* p1, double* p2, double* p3, double* p4, double* cr, double* rot)
{
    LOCK;
    Obj* r = prim(h, "EDBRect_GetParameters", PT_Rectangle);
    double* out[6] = {p1, p2, p3, p4, cr, rot};
    if (rep) *rep = r ? (int32_t)r->num("RectRep", CenterWidthHeight) : 0;
    for (int i = 0; i < 6; ++i)
        if (out[i]) *out[i] = r ? value_num(r, kRectKeys[i]) : 0;
    return r != nullptr;
}

EXPORT bool EDBRect_GetParametersValue(void* h, int32_t* rep, void** p1, void** p2, void** p3, void** p4, void** cr, void** rot)
{
    LOCK;
    Obj* r = prim(h, "EDBRect_GetParametersValue", PT_Rectangle);
    void** out[6] = {p1, p2, p3, p4, cr, rot};
    if (rep) *rep = r ? (int32_t)r->num("RectRep", CenterWidthHeight) : 0;
    for (int i = 0; i < 6; ++i)
        if (out[i]) *out[i] = r ? get_value(r, kRectKeys[i]) : nullptr;
    return r != nullptr;
}

// ---------------------------------------------------------------- path

EXPORT void* EDBPath_Create(void* layout, const char* layer, void* net) { LOCK; return create_prim(layout, "EDBPath_Create", layer, net, PT_Path); }

EXPORT void* EDBPath_Render(void* hLine, double width, int32_t cap1, int32_t cap2, int32_t corner, int32_t hole)
{
    LOCK;
    Obj* line = need(hLine, "EDBPath_Render", "PolygonData");
    return line ? make_poly(path_outline(center_points(line), width, cap1, cap2, corner, 0), hole != 0) : nullptr;
}

EXPORT bool EDBPath_SetVertices(void* h, void* hLine)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_SetVertices", PT_Path);
    return p && keep_poly(p, "CenterLine", hLine, "EDBPath_SetVertices");
}

EXPORT void* EDBPath_GetGeometry(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_GetGeometry", PT_Path);
    return p && p->ref("CenterLine") ? poly_copy(p->ref("CenterLine")) : nullptr;
}

EXPORT void* EDBPath_GetPolygonData(void* h) { LOCK; Obj* p = prim(h, "EDBPath_GetPolygonData", PT_Path); return p ? poly_make(prim_shape(p)) : nullptr; }

EXPORT bool EDBPath_GetEndCapStyle(void* h, int32_t* cap1, int32_t* cap2)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_GetEndCapStyle", PT_Path);
    if (cap1) *cap1 = p ? (int32_t)p->num("EndCap1") : -1;
    if (cap2) *cap2 = p ? (int32_t)p->num("EndCap2") : -1;
    return p != nullptr;
}

EXPORT bool EDBPath_SetEndCapStyle(void* h, int32_t cap1, int32_t cap2)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_SetEndCapStyle", PT_Path);
    if (!p) return false;
    if (cap1 < 0 || cap1 > CapClipped || cap2 < 0 || cap2 > CapClipped) { error("EDBPath_SetEndCapStyle: invalid end cap style"); return false; }
    p->d["EndCap1"] = cap1;
    p->d["EndCap2"] = cap2;
    return true;
}

EXPORT void* EDBPath_GetClipInfo(void* h, int32_t* keepInside)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_GetClipInfo", PT_Path);
    if (keepInside) *keepInside = p && p->num("KeepInside", 1);
    return p && p->ref("Clip") ? poly_copy(p->ref("Clip")) : nullptr;
}

EXPORT bool EDBPath_SetClipInfo(void* h, void* hClip, int32_t keepInside)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_SetClipInfo", PT_Path);
    if (!p || !keep_poly(p, "Clip", hClip, "EDBPath_SetClipInfo")) return false;
    p->d["KeepInside"] = keepInside != 0;
    return true;
}

GET_NUM(EDBPath_GetCornerStyle, int32_t, "Primitive", "Corner")

EXPORT bool EDBPath_SetCornerStyle(void* h, int32_t corner)
{
    LOCK;
    Obj* p = prim(h, "EDBPath_SetCornerStyle", PT_Path);
    if (!p) return false;
    if (corner < 0 || corner > 2) { error("EDBPath_SetCornerStyle: invalid corner style"); return false; }
    p->d["Corner"] = corner;
    return true;
}

EXPORT double EDBPath_GetWidth(void* h) { LOCK; Obj* p = prim(h, "EDBPath_GetWidth", PT_Path); return p ? value_num(p, "V:Width") : 0; }
EXPORT bool EDBPath_SetWidth(void* h, double w) { LOCK; Obj* p = prim(h, "EDBPath_SetWidth", PT_Path); if (p) put_num(p, "V:Width", w); return p != nullptr; }
GET_VAL(EDBPath_GetWidthValue, "Primitive", "V:Width")
SET_VAL(EDBPath_SetWidthValue, bool, "Primitive", "V:Width")
EXPORT double EDBPath_GetMiterRatio(void* h) { LOCK; Obj* p = prim(h, "EDBPath_GetMiterRatio", PT_Path); return p ? value_num(p, "V:MiterRatio") : 0; }
EXPORT bool EDBPath_SetMiterRatio(void* h, double m) { LOCK; Obj* p = prim(h, "EDBPath_SetMiterRatio", PT_Path); if (p) put_num(p, "V:MiterRatio", m); return p != nullptr; }
GET_VAL(EDBPath_GetMiterRatioValue, "Primitive", "V:MiterRatio")
SET_VAL(EDBPath_SetMiterRatioValue, bool, "Primitive", "V:MiterRatio")

// ---------------------------------------------------------------- polygon

EXPORT void* EDBPolygon_Create(void* layout, const char* layer, void* net) { LOCK; return create_prim(layout, "EDBPolygon_Create", layer, net, PT_Polygon); }

EXPORT bool EDBPolygon_SetPolygonData(void* h, void* hPoly)
{
    LOCK;
    Obj* p = prim(h, "EDBPolygon_SetPolygonData", PT_Polygon);
    return p && keep_poly(p, "Poly", hPoly, "EDBPolygon_SetPolygonData");
}

EXPORT void* EDBPolygon_GetPolygonData(void* h)
{
    LOCK;
    Obj* p = prim(h, "EDBPolygon_GetPolygonData", PT_Polygon);
    return p && p->ref("Poly") ? poly_copy(p->ref("Poly")) : nullptr;
}

// ---------------------------------------------------------------- text

EXPORT void* EDBText_Create(void* layout, const char* layer) { LOCK; return create_prim(layout, "EDBText_Create", layer, nullptr, PT_Text); }

EXPORT bool EDBText_SetData(void* h, void* x, void* y, const char* text)
{
    LOCK;
    Obj* t = prim(h, "EDBText_SetData", PT_Text);
    if (!t) return false;
    set_value(t, "V:X", x);
    set_value(t, "V:Y", y);
    t->s["Text"] = cstr(text);
    return true;
}

EXPORT bool EDBText_GetData(void* h, void** x, void** y, StrCb text)
{
    LOCK;
    Obj* t = prim(h, "EDBText_GetData", PT_Text);
    if (x) *x = t ? get_value(t, "V:X") : nullptr;
    if (y) *y = t ? get_value(t, "V:Y") : nullptr;
    ret_str(text, t ? t->str("Text") : "");
    return t != nullptr;
}

// ---------------------------------------------------------------- board bend definitions

static Obj* bend(void* h, const char* fn) { return prim(h, fn, PT_BoardBendDef); }

// A zone primitive of the layout.
static Obj* zone_prim(Obj* layout, void* h, const char* fn)
{
    Obj* z = prim(h, fn);
    if (!z) return nullptr;
    if (ancestor(z, "Layout") != layout || !z->num("Zone")) {
        error(std::string(fn) + ": the primitive is not a zone primitive of the layout");
        return nullptr;
    }
    return z;
}

EXPORT void* EDBBoadBendDef_Create(void* hLayout, void* hZone)
{
    LOCK;
    const char* fn = "EDBBoadBendDef_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* zone = layout ? zone_prim(layout, hZone, fn) : nullptr;
    if (!zone) return nullptr;
    Obj* b = make("Primitive", layout, PT_BoardBendDef);
    b->d["ObjType"] = OT_Primitive;
    b->s["Layer"] = zone->str("Layer");
    b->r["Boundary"] = zone;
    return b;
}

EXPORT void* EDBBoadBendDef_GetBoundaryPrim(void* h) { LOCK; Obj* b = bend(h, "EDBBoadBendDef_GetBoundaryPrim"); return b ? b->ref("Boundary") : nullptr; }

EXPORT bool EDBBoadBendDef_GetBendMiddle(void* h, double* sx, double* sy, double* ex, double* ey)
{
    LOCK;
    Obj* b = bend(h, "EDBBoadBendDef_GetBendMiddle");
    double* out[4] = {sx, sy, ex, ey};
    const char* keys[4] = {"MidSX", "MidSY", "MidEX", "MidEY"};
    for (int i = 0; i < 4; ++i)
        if (out[i]) *out[i] = b ? b->num(keys[i]) : 0;
    return b != nullptr;
}

EXPORT bool EDBBoadBendDef_SetBendMiddle(void* h, double sx, double sy, double ex, double ey)
{
    LOCK;
    Obj* b = bend(h, "EDBBoadBendDef_SetBendMiddle");
    if (!b) return false;
    if (sx == ex && sy == ey) { error("EDBBoadBendDef_SetBendMiddle: the middle line has no length"); return false; }
    b->d["MidSX"] = sx;
    b->d["MidSY"] = sy;
    b->d["MidEX"] = ex;
    b->d["MidEY"] = ey;
    return true;
}

GET_VAL(EDBBoadBendDef_GetRadius, "Primitive", "V:Radius")
GET_VAL(EDBBoadBendDef_GetAngle, "Primitive", "V:Angle")
EXPORT bool EDBBoadBendDef_SetRadius(void* h, void* v) { LOCK; Obj* b = bend(h, "EDBBoadBendDef_SetRadius"); if (b) set_value(b, "V:Radius", v); return b != nullptr; }
EXPORT bool EDBBoadBendDef_SetAngle(void* h, void* v) { LOCK; Obj* b = bend(h, "EDBBoadBendDef_SetAngle"); if (b) set_value(b, "V:Angle", v); return b != nullptr; }

// The zone primitive's outline split by the line through the bend middle: the pieces on its left, then those
// on its right.
EXPORT bool EDBBoadBendDef_GetBentRegions(void* h, LongVecCb cb)
{
    LOCK;
    const char* fn = "EDBBoadBendDef_GetBentRegions";
    Obj* b = bend(h, fn);
    if (!b) return false;
    Obj* zone = b->ref("Boundary");
    if (!zone) { error(std::string(fn) + ": the zone primitive was deleted"); return false; }
    P2 s{b->num("MidSX"), b->num("MidSY")}, e{b->num("MidEX"), b->num("MidEY")};
    double len = std::hypot(e.x - s.x, e.y - s.y);
    if (len == 0) { error(std::string(fn) + ": the bend middle line is not set"); return false; }
    Shape outline = prim_shape(zone);
    double llx, lly, urx, ury;
    if (!shape_bbox(outline, llx, lly, urx, ury)) { error(std::string(fn) + ": the zone primitive has no outline"); return false; }
    // Half planes as boxes reaching well past the outline.
    double far = 2 * (std::hypot(urx - llx, ury - lly) + std::hypot(s.x - llx, s.y - lly)) + 1;
    P2 d{(e.x - s.x) / len * far, (e.y - s.y) / len * far}, n{-d.y, d.x};
    auto side = [&](double k) {
        Shape half;
        half.outer.add({s.x - d.x, s.y - d.y});
        half.outer.add({s.x + d.x, s.y + d.y});
        half.outer.add({s.x + d.x + k * n.x, s.y + d.y + k * n.y});
        half.outer.add({s.x - d.x + k * n.x, s.y - d.y + k * n.y});
        if (k < 0) half.outer = ring_reverse(half.outer);
        return shapes_bool(OpIntersect, {outline}, {half});
    };
    std::vector<Obj*> regions;
    for (double k : {1.0, -1.0})
        for (auto& piece : side(k)) regions.push_back(poly_make(piece));
    ret_objs(cb, regions);
    return true;
}

// ---------------------------------------------------------------- layout: extents, zones, bends

static std::vector<Obj*> layout_prims(Obj* layout)
{
    std::vector<Obj*> out;
    for (Obj* o : kids(layout, "Primitive"))
        if ((int32_t)o->num("ObjType", -1) == OT_Primitive) out.push_back(o);
    return out;
}

// Convex hull (Andrew's monotone chain), counter-clockwise.
static Ring convex_hull(std::vector<P2> pts)
{
    std::sort(pts.begin(), pts.end(), [](P2 a, P2 b) { return a.x < b.x || (a.x == b.x && a.y < b.y); });
    auto cross = [](P2 o, P2 a, P2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); };
    std::vector<P2> hull(2 * pts.size());
    size_t k = 0;
    for (size_t i = 0; i < pts.size(); ++i) {
        while (k >= 2 && cross(hull[k - 2], hull[k - 1], pts[i]) <= 0) --k;
        hull[k++] = pts[i];
    }
    for (size_t i = pts.size() - 1, t = k + 1; i-- > 0;) {
        while (k >= t && cross(hull[k - 2], hull[k - 1], pts[i]) <= 0) --k;
        hull[k++] = pts[i];
    }
    Ring r;
    for (size_t i = 0; i + 1 < k; ++i) r.add(hull[i]);
    return r;
}

// The bounding box (ExtentType BoundingBox) or convex hull (Conforming) of the nets' primitives (voids and
// text left out), grown by the factor: a length, or with unitless a multiple of the extent's larger side;
// round corners made of numberOfIncrements chords per quarter circle.
EXPORT void* EDBLayout_GetExpandedExtent(void* h, void** hNets, int32_t count, int32_t extentType, double factor,
    int32_t unitless, int32_t round, int32_t increments)
{
    LOCK;
    const char* fn = "EDBLayout_GetExpandedExtent";
    Obj* layout = need(h, fn, "Layout");
    if (!layout) return nullptr;
    std::vector<Obj*> nets = handles(hNets, count);
    std::vector<P2> pts;
    for (Obj* p : layout_prims(layout)) {
        if (p->num("IsVoid") || std::find(nets.begin(), nets.end(), p->ref("Net")) == nets.end()) continue;
        Shape s = prim_shape(p);
        if (s.outer.pts.empty()) continue;
        for (P2 q : ring_flatten(s.outer)) pts.push_back(q);
    }
    if (pts.empty()) { error(std::string(fn) + ": the nets have no primitives"); return nullptr; }
    Shape ext;
    if (extentType == 0) {
        Shape all;
        for (P2 q : pts) all.outer.add(q);
        double llx, lly, urx, ury;
        shape_bbox(all, llx, lly, urx, ury);
        ext.outer = ring_box(llx, lly, urx, ury);
    } else ext.outer = convex_hull(pts);
    double llx, lly, urx, ury;
    shape_bbox(ext, llx, lly, urx, ury);
    double offset = unitless ? factor * std::max(urx - llx, ury - lly) : factor;
    if (offset != 0) {
        double step = M_PI / 2 / (increments > 0 ? increments : 90);
        std::vector<Shape> grown = shape_expand(ext, offset, std::fabs(offset) * (1 - std::cos(step / 2)), round != 0, 0);
        if (grown.empty()) { error(std::string(fn) + ": the extent shrinks to nothing"); return nullptr; }
        ext = largest(grown);
    }
    return poly_make(ext);
}

EXPORT bool EDBLayout_GetZonePrimitives(void* h, LongVecCb cb)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_GetZonePrimitives", "Layout");
    std::vector<Obj*> zones;
    for (Obj* p : layout_prims(layout))
        if (p->num("Zone")) zones.push_back(p);
    ret_objs(cb, zones);
    return layout != nullptr;
}

EXPORT bool EDBLayout_SetFixedZonePrimitive(void* h, void* hZone)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_SetFixedZonePrimitive", "Layout");
    Obj* zone = layout ? zone_prim(layout, hZone, "EDBLayout_SetFixedZonePrimitive") : nullptr;
    if (zone) layout->r["FixedZonePrimitive"] = zone;
    return zone != nullptr;
}

// Null (no message) when none is set or it is no longer a zone primitive.
EXPORT void* EDBLayout_GetFixedZonePrimitive(void* h)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_GetFixedZonePrimitive", "Layout");
    Obj* zone = layout ? layout->ref("FixedZonePrimitive") : nullptr;
    return zone && zone->num("Zone") ? zone : nullptr;
}

static bool list_bends(void* h, void* hZone, LongVecCb cb, const char* fn)
{
    Obj* layout = need(h, fn, "Layout");
    Obj* zone = layout && hZone ? prim(hZone, fn) : nullptr;
    std::vector<Obj*> bends;
    if (layout && (!hZone || zone))
        for (Obj* p : layout_prims(layout))
            if (p->type == PT_BoardBendDef && (!hZone || p->ref("Boundary") == zone)) bends.push_back(p);
    ret_objs(cb, bends);
    return layout && (!hZone || zone);
}

EXPORT bool EDBLayout_GetBoardBendDefs(void* h, LongVecCb cb) { LOCK; return list_bends(h, nullptr, cb, "EDBLayout_GetBoardBendDefs"); }

EXPORT bool EDBLayout_FindBoardBendDefsByZonePrim(void* h, void* hZone, LongVecCb cb)
{
    LOCK;
    if (!hZone) { error("EDBLayout_FindBoardBendDefsByZonePrim: the zone primitive is null"); ret_objs(cb, {}); return false; }
    return list_bends(h, hZone, cb, "EDBLayout_FindBoardBendDefsByZonePrim");
}

// Brings the bends in line with the zones: a board bend definition whose zone primitive was deleted or is no
// longer a zone primitive is deleted.
EXPORT bool EDBLayout_SynchronizeBendManager(void* h)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_SynchronizeBendManager", "Layout");
    if (!layout) return false;
    for (Obj* p : layout_prims(layout))
        if (p->type == PT_BoardBendDef && !(p->ref("Boundary") && p->ref("Boundary")->num("Zone"))) kill(p);
    return true;
}
