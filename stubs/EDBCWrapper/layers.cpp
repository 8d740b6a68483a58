// Stand-in for the native engine library EDBCWrapper (see README.md): layers (Cell/Layer.cs), stackup and via
// layers (Cell/StackupLayer.cs, Cell/ViaLayer.cs), layer collections and their iterator (Cell/LayerCollection.cs,
// Cell/LayerIterator.cs), the layout's stackup (Cell/Layout.cs) and layer maps (Utility/LayerMap.cs).
//
// A LayerCollection object holds its layers as "Layer" children in stack order, the top one first; d["Mode"] is
// the LayerCollectionMode, v["Zones"] the zone ids with s["Zone:<id>"] their names. A layer keeps type =
// LayerType, d["LayerId"] (unique in its collection, -1 while free), value texts s["Thickness"] and
// s["LowerElev"], material names s["Material"] and s["FillMaterial"], v["Zones"] its zones; a via layer has
// d["Via"] = 1 and the names of its reference layers s["UpperRef"] and s["LowerRef"].
// In laminate mode every change of the stack restacks it: each stackup layer's lower elevation becomes the
// upper elevation of the stackup layer under it, the bottom one keeps its own. A via layer in a collection
// spans from its lower reference's lower elevation to its upper reference's upper elevation.
// A LayerMap object keeps its pairs in v["From"] and v["To"] and the UniqueDirection in d["Direction"].
#include "store.h"

#include <algorithm>
#include <cctype>
#include <cstring>

enum { Laminate = 0, Overlapping = 1, MultiZone = 2 };
enum { SignalLayer = 0, DielectricLayer = 1, ConductingLayer = 2 };

static bool stackup_type(int32_t t) { return t == SignalLayer || t == DielectricLayer || t == ConductingLayer; }
static bool is_via(const Obj* l) { return l->num("Via") != 0; }
static bool in_stack(const Obj* l) { return stackup_type(l->type) && !is_via(l); }
static Obj* coll_of(const Obj* l) { return l->owner && l->owner->kind == "LayerCollection" ? l->owner : nullptr; }
static std::string text(const Obj* o, const std::string& key) { std::string t = o->str(key); return t.empty() ? "0" : t; }
static bool plain_number(const std::string& t, double& x) { return evaluate(t, nullptr, x); }
static std::vector<Obj*> layers(const Obj* lc) { return kids(lc, "Layer"); }

static std::vector<Obj*> stack(const Obj* lc)
{
    std::vector<Obj*> out;
    for (Obj* l : layers(lc))
        if (in_stack(l)) out.push_back(l);
    return out;
}

// The sum of two value texts: a number when both are numbers, else an expression that evaluates later.
static std::string add_text(const std::string& a, const std::string& b)
{
    double x, y;
    bool na = plain_number(a, x), nb = plain_number(b, y);
    if (na && nb) return fmt(x + y);
    if (na && x == 0) return b;
    if (nb && y == 0) return a;
    return a + "+(" + b + ")";
}

// A via layer's span from its reference layers, when both are in its collection.
static bool via_span(const Obj* via, double& lo, double& th)
{
    Obj* lc = coll_of(via);
    Obj* up = find_kid(lc, "Layer", via->str("UpperRef"));
    Obj* down = find_kid(lc, "Layer", via->str("LowerRef"));
    if (!up || !down) return false;
    lo = value_num(down, "LowerElev");
    th = value_num(up, "LowerElev") + value_num(up, "Thickness") - lo;
    return true;
}

static double lower_of(Obj* l)
{
    double lo, th;
    return is_via(l) && via_span(l, lo, th) ? lo : value_num(l, "LowerElev");
}

static double thick_of(Obj* l)
{
    double lo, th;
    return is_via(l) && via_span(l, lo, th) ? th : value_num(l, "Thickness");
}

static void restack(Obj* lc)
{
    if ((int)lc->num("Mode") != Laminate) return;
    std::vector<Obj*> st = stack(lc);
    for (size_t k = st.size(); k-- > 1;)
        st[k - 1]->s["LowerElev"] = add_text(text(st[k], "LowerElev"), text(st[k], "Thickness"));
}

// Gives l an id that no other layer of lc has, unless its own is free there.
static void assign_id(Obj* lc, Obj* l)
{
    int64_t id = (int64_t)l->num("LayerId", -1), top = (int64_t)lc->num("NextLayerId", 1) - 1;
    bool taken = id < 0;
    for (Obj* o : layers(lc)) {
        top = std::max(top, (int64_t)o->num("LayerId", -1));
        if (o != l && (int64_t)o->num("LayerId", -1) == id) taken = true;
    }
    if (taken) l->d["LayerId"] = (double)(id = top + 1);
    lc->d["NextLayerId"] = (double)std::max(top, id) + 1;
}

static void move_to(Obj* lc, Obj* l, size_t index)
{
    auto& ch = lc->children;
    ch.erase(std::find(ch.begin(), ch.end(), l));
    ch.insert(ch.begin() + std::min(index, ch.size()), l);
}

static size_t index_of(const Obj* lc, const Obj* l)
{
    auto& ch = lc->children;
    return std::find(ch.begin(), ch.end(), l) - ch.begin();
}

// The layers of a collection evaluate their texts in one server: a free collection takes that of a layer copy
// placed in it (evaluation_server finds it through the owner).
static Obj* place_copy(Obj* lc, Obj* lyr)
{
    Obj* copy = clone(lyr, lc);
    if (Obj* s = copy->ref("Server"); s && !evaluation_server(lc)) lc->r["Server"] = s;
    return copy;
}

// A copy of lyr placed at index among lc's children (the end for npos), with a name free in lc.
static Obj* insert_copy(void* hlc, void* hlyr, size_t index, const char* fn)
{
    Obj* lc = need(hlc, fn, "LayerCollection");
    Obj* lyr = need(hlyr, fn, "Layer");
    if (!lc || !lyr) return nullptr;
    if (find_kid(lc, "Layer", lyr->name())) { error(std::string(fn) + ": the name " + lyr->name() + " is already taken"); return nullptr; }
    Obj* copy = place_copy(lc, lyr);
    move_to(lc, copy, index);
    assign_id(lc, copy);
    restack(lc);
    return copy;
}

// The place of the named layer in lc, npos (with an Error) when lc or the layer is missing.
static size_t index_of_name(void* hlc, const char* name, const char* fn)
{
    Obj* lc = need(hlc, fn, "LayerCollection");
    Obj* l = find_kid(lc, "Layer", cstr(name));
    if (lc && !l) error(std::string(fn) + ": no layer " + cstr(name));
    return l ? index_of(lc, l) : std::string::npos;
}

static bool matches(const Obj* l, int32_t filter)
{
    return filter == 0 || (l->type >= 0 && l->type < 32 && ((filter >> l->type) & 1));
}

static bool is_valid(Obj* lc)
{
    std::vector<Obj*> ls = layers(lc);
    for (size_t i = 0; i < ls.size(); ++i) {
        if (stackup_type(ls[i]->type) && thick_of(ls[i]) < 0) return false;
        for (size_t j = i + 1; j < ls.size(); ++j)
            if (ls[i]->name() == ls[j]->name()) return false;
    }
    if ((int)lc->num("Mode") != Laminate) return true;
    std::vector<Obj*> st = stack(lc);
    const double eps = 1e-12;
    for (size_t i = 0; i < st.size(); ++i)
        for (size_t j = i + 1; j < st.size(); ++j) {
            double lo1 = lower_of(st[i]), hi1 = lo1 + thick_of(st[i]), lo2 = lower_of(st[j]), hi2 = lo2 + thick_of(st[j]);
            if (lo1 < hi2 - eps && lo2 < hi1 - eps) return false;
        }
    return true;
}

// A material text evaluated: the value of the variable it names (in the layer's cell, then its database),
// else the text itself.
static std::string eval_material(Obj* l, const std::string& mat)
{
    for (Obj* sv = variable_server(l); sv;) {
        if (Obj* var = find_kid(sv, "Variable", mat)) {
            std::string v = var->str("Value");
            if (v.size() >= 2 && (v.front() == '"' || v.front() == '\'') && v.back() == v.front()) v = v.substr(1, v.size() - 2);
            return v;
        }
        Obj* db = ancestor(sv, "Database");
        Obj* next = db ? variable_server(db) : nullptr;
        sv = next == sv ? nullptr : next;
    }
    return mat;
}

static std::vector<double>& zones(Obj* o) { return o->v["Zones"]; }
static bool has_zone(Obj* o, int32_t z) { auto it = o->v.find("Zones"); return it != o->v.end() && std::count(it->second.begin(), it->second.end(), (double)z); }

static void set_zone(Obj* o, int32_t z, bool in)
{
    auto& zs = zones(o);
    zs.erase(std::remove(zs.begin(), zs.end(), (double)z), zs.end());
    if (in) zs.push_back(z);
}

static bool zone_exists(Obj* lc, int32_t z, const char* fn)
{
    if (has_zone(lc, z)) return true;
    error(std::string(fn) + ": no zone " + std::to_string(z));
    return false;
}

// ---------------------------------------------------------------- layers

static Obj* new_layer(const char* fn, const char* name, int32_t type)
{
    if (cstr(name).empty()) { error(std::string(fn) + ": the name is empty"); return nullptr; }
    Obj* l = make("Layer", nullptr, type);
    l->s["Name"] = cstr(name);
    l->d["LayerId"] = -1;
    l->d["TBA"] = 1; // NoTopBottomAssociated
    return l;
}

EXPORT void* EDBLayer_Create(const char* name, int32_t type) { LOCK; return new_layer("EDBLayer_Create", name, type); }

EXPORT void* EDBLayer_Clone(void* h, int32_t copyID)
{
    LOCK;
    Obj* l = need(h, "EDBLayer_Clone", "Layer");
    if (!l) return nullptr;
    Obj* c = clone(l, nullptr);
    if (!copyID) c->d["LayerId"] = -1;
    return c;
}

// Cleanup frees only a free layer: one in a collection belongs to it.
EXPORT void EDBLayer_Cleanup(void* h) { LOCK; if (Obj* l = live(h); l && !l->owner) kill(l); }

FIND_NAMED(EDBLayer_FindByName, "LayerCollection", "Layer")
GET_STR(EDBLayer_GetName, bool, "Layer", "Name")
GET_NUM(EDBLayer_GetLayerId, int32_t, "Layer", "LayerId")

EXPORT bool EDBLayer_SetName(void* h, const char* name)
{
    LOCK;
    Obj* l = need(h, "EDBLayer_SetName", "Layer");
    if (!l) return false;
    std::string n = cstr(name), old = l->name();
    Obj* lc = coll_of(l);
    Obj* other = find_kid(lc, "Layer", n);
    if (n.empty() || (other && other != l)) { error("EDBLayer_SetName: the name " + n + " is empty or taken"); return false; }
    l->s["Name"] = n;
    for (Obj* via : layers(lc)) // via layers follow the rename of their references
        for (const char* key : {"UpperRef", "LowerRef"})
            if (is_via(via) && via->str(key) == old) via->s[key] = n;
    return true;
}

// A null handle gives UndefinedLayerType without a message: the layer iterator ends on a null layer, which
// Layer.Create asks for its type.
EXPORT int32_t EDBLayer_GetType(void* h)
{
    LOCK;
    if (!h) return -1;
    Obj* l = need(h, "EDBLayer_GetType", "Layer");
    return l ? l->type : -1;
}

EXPORT bool EDBLayer_SetType(void* h, int32_t type) { LOCK; Obj* l = need(h, "EDBLayer_SetType", "Layer"); if (l) l->type = type; return l != nullptr; }
GET_NUM(EDBLayer_GetTBA, int32_t, "Layer", "TBA")
SET_NUM(EDBLayer_SetTBA, bool, int32_t, "Layer", "TBA")
GET_NUM(EDBLayer_GetColor, uint32_t, "Layer", "Color")
SET_NUM(EDBLayer_SetColor, bool, uint32_t, "Layer", "Color")
GET_NUM(EDBLayer_GetVisFlag, uint32_t, "Layer", "VisFlag")
SET_NUM(EDBLayer_SetVisFlag, bool, uint32_t, "Layer", "VisFlag")
GET_NUM(EDBLayer_GetLocked, bool, "Layer", "Locked")
EXPORT bool EDBLayer_SetLocked(void* h, int32_t locked) { LOCK; Obj* l = need(h, "EDBLayer_SetLocked", "Layer"); if (l) l->d["Locked"] = locked != 0; return l != nullptr; }
GET_NUM(EDBLayer_GetTrans, int32_t, "Layer", "Trans")
SET_NUM(EDBLayer_SetTrans, bool, int32_t, "Layer", "Trans")
GET_NUM(EDBLayer_GetDrawOverride, int32_t, "Layer", "DrawOverride")
SET_NUM(EDBLayer_SetDrawOverride, bool, int32_t, "Layer", "DrawOverride")
GET_NUM(EDBLayer_IsViaLayer, bool, "Layer", "Via")

PRODUCT_PROPS(EDBLayer, "Layer")

EXPORT bool EDBLayer_IsInZone(void* h, int32_t zone) { LOCK; Obj* l = need(h, "EDBLayer_IsInZone", "Layer"); return l && has_zone(l, zone); }

// In a collection the zone must be one of its zones.
EXPORT bool EDBLayer_SetIsInZone(void* h, int32_t zone, int32_t inZone)
{
    LOCK;
    Obj* l = need(h, "EDBLayer_SetIsInZone", "Layer");
    if (!l || (coll_of(l) && !zone_exists(coll_of(l), zone, "EDBLayer_SetIsInZone"))) return false;
    set_zone(l, zone, inZone != 0);
    return true;
}

EXPORT int32_t EDBLayer_GetZones(void* h, LongVecCb cb)
{
    LOCK;
    Obj* l = need(h, "EDBLayer_GetZones", "Layer");
    std::vector<int64_t> ids;
    if (l) for (double z : zones(l)) ids.push_back((int64_t)z);
    ret_longs(cb, ids);
    return l != nullptr;
}

// The layer's first zone, -1 when it is in none.
EXPORT int32_t EDBLayer_GetZone(void* h)
{
    LOCK;
    Obj* l = need(h, "EDBLayer_GetZone", "Layer");
    return l && !zones(l).empty() ? (int32_t)zones(l)[0] : -1;
}

// ---------------------------------------------------------------- stackup layers

EXPORT void* EDBSLayer_Create(const char* name, int32_t type, double t, double e, const char* mat)
{
    LOCK;
    Obj* l = new_layer("EDBSLayer_Create", name, type);
    if (!l) return nullptr;
    l->s["Thickness"] = fmt(t);
    l->s["LowerElev"] = fmt(e);
    l->s["Material"] = cstr(mat);
    return l;
}

EXPORT bool EDBSLayer_GetThickness(void* h, double* x) { LOCK; Obj* l = need(h, "EDBSLayer_GetThickness", "Layer"); *x = l ? thick_of(l) : 0; return l != nullptr; }
EXPORT bool EDBSLayer_GetLowerElev(void* h, double* x) { LOCK; Obj* l = need(h, "EDBSLayer_GetLowerElev", "Layer"); *x = l ? lower_of(l) : 0; return l != nullptr; }
EXPORT bool EDBSLayer_SetThickness(void* h, double x) { LOCK; Obj* l = need(h, "EDBSLayer_SetThickness", "Layer"); if (l) l->s["Thickness"] = fmt(x); return l != nullptr; }
EXPORT bool EDBSLayer_SetLowerElev(void* h, double x) { LOCK; Obj* l = need(h, "EDBSLayer_SetLowerElev", "Layer"); if (l) l->s["LowerElev"] = fmt(x); return l != nullptr; }
SET_VAL(EDBSLayer_SetThicknessValue, bool, "Layer", "Thickness")
SET_VAL(EDBSLayer_SetLowerElevValue, bool, "Layer", "LowerElev")

// A via layer spanning its references gives the computed number; any other layer its stored text.
static void* value_of(void* h, const char* fn, const std::string& key)
{
    Obj* l = need(h, fn, "Layer");
    if (!l) return nullptr;
    double lo, th;
    if (is_via(l) && via_span(l, lo, th)) return new_value(fmt(key == "Thickness" ? th : lo), variable_server(l));
    return get_value(l, key);
}

EXPORT void* EDBSLayer_GetThicknessValue(void* h) { LOCK; return value_of(h, "EDBSLayer_GetThicknessValue", "Thickness"); }
EXPORT void* EDBSLayer_GetLowerElevValue(void* h) { LOCK; return value_of(h, "EDBSLayer_GetLowerElevValue", "LowerElev"); }

static bool get_material(void* h, int32_t evaluated, StrCb cb, const char* fn, const std::string& key)
{
    Obj* l = need(h, fn, "Layer");
    std::string mat = l ? l->str(key) : "";
    ret_str(cb, l && evaluated ? eval_material(l, mat) : mat);
    return l != nullptr;
}

EXPORT bool EDBSLayer_GetMaterial(void* h, int32_t evaluated, StrCb cb) { LOCK; return get_material(h, evaluated, cb, "EDBSLayer_GetMaterial", "Material"); }
EXPORT bool EDBSLayer_GetFillMaterial(void* h, int32_t evaluated, StrCb cb) { LOCK; return get_material(h, evaluated, cb, "EDBSLayer_GetFillMaterial", "FillMaterial"); }
SET_STR(EDBSLayer_SetMaterial, bool, "Layer", "Material")
SET_STR(EDBSLayer_SetFillMaterial, bool, "Layer", "FillMaterial")
GET_NUM(EDBSLayer_GetNegative, bool, "Layer", "Negative")
SET_NUM(EDBSLayer_SetNegative, bool, int32_t, "Layer", "Negative")
GET_NUM(EDBSLayer_IsEtchFactorEnabled, bool, "Layer", "EtchEnabled")
SET_NUM(EDBSLayer_SetEtchFactorEnabled, bool, int32_t, "Layer", "EtchEnabled")
EXPORT bool EDBSLayer_SetEtchFactor(void* h, double x) { LOCK; Obj* l = need(h, "EDBSLayer_SetEtchFactor", "Layer"); if (l) l->s["Etch"] = fmt(x); return l != nullptr; }
GET_VAL(EDBSLayer_GetEtchFactor, "Layer", "Etch")
GET_NUM(EDBSLayer_IsRoughnessEnabled, bool, "Layer", "Roughness")
SET_NUM(EDBSLayer_SetRoughnessEnabled, bool, int32_t, "Layer", "Roughness")
GET_NUM(EDBSLayer_GetUseSolverProperties, bool, "Layer", "UseSolverProps")
SET_NUM(EDBSLayer_SetUseSolverProperties, bool, int32_t, "Layer", "UseSolverProps")
GET_NUM(EDBSLayer_GetSolveInside, bool, "Layer", "SolveInside")
SET_NUM(EDBSLayer_SetSolveInside, bool, int32_t, "Layer", "SolveInside")

// Per region (0 top, 1 bottom, 2 side): a Groiss model keeps its roughness in P1, a Huray model its nodule
// radius in P1 and surface ratio in P2. An unset region is a flat Huray surface (radius 0, ratio 1).
EXPORT bool EDBSLayer_SetRoughness(void* h, int32_t region, int32_t isGroiss, void* p1, void* p2)
{
    LOCK;
    Obj* l = need(h, "EDBSLayer_SetRoughness", "Layer");
    if (!l) return false;
    if (region < 0 || region > 2) { error("EDBSLayer_SetRoughness: no region " + std::to_string(region)); return false; }
    std::string r = std::to_string(region);
    l->d["Rough.Groiss" + r] = isGroiss != 0;
    set_value(l, "Rough.P1." + r, p1);
    set_value(l, "Rough.P2." + r, p2);
    return true;
}

EXPORT bool EDBSLayer_GetRoughness(void* h, int32_t region, bool* isGroiss, void** p1, void** p2)
{
    LOCK;
    Obj* l = need(h, "EDBSLayer_GetRoughness", "Layer");
    std::string r = std::to_string(region);
    *isGroiss = l && l->num("Rough.Groiss" + r);
    *p1 = l ? get_value(l, "Rough.P1." + r, "0") : nullptr;
    *p2 = l ? get_value(l, "Rough.P2." + r, *isGroiss ? "0" : "1") : nullptr;
    return l != nullptr;
}

EXPORT bool EDBSLayer_GetDCThickness(void* h, int32_t* type, void** value)
{
    LOCK;
    Obj* l = need(h, "EDBSLayer_GetDCThickness", "Layer");
    *type = l ? (int32_t)l->num("DCType") : 0;
    *value = l ? get_value(l, "DCThickness") : nullptr;
    return l != nullptr;
}

EXPORT bool EDBSLayer_SetDCThickness(void* h, int32_t type, void* value)
{
    LOCK;
    Obj* l = need(h, "EDBSLayer_SetDCThickness", "Layer");
    if (!l) return false;
    l->d["DCType"] = type;
    set_value(l, "DCThickness", value);
    return true;
}

// The ids of the via layers of the same collection that name this layer as a reference.
EXPORT bool EDBSLayer_GetReferencingViaLayerIds(void* h, LongVecCb cb)
{
    LOCK;
    Obj* l = need(h, "EDBSLayer_GetReferencingViaLayerIds", "Layer");
    std::vector<int64_t> ids;
    if (l)
        for (Obj* via : layers(coll_of(l)))
            if (is_via(via) && via != l && (via->str("UpperRef") == l->name() || via->str("LowerRef") == l->name()))
                ids.push_back((int64_t)via->num("LayerId", -1));
    ret_longs(cb, ids);
    return l != nullptr;
}

// ---------------------------------------------------------------- via layers

// A via layer is a conducting stackup layer marked as a via.
EXPORT void* EDBViaLayer_Create(const char* name, const char* upper, const char* lower, const char* mat)
{
    LOCK;
    if (cstr(upper).empty() || cstr(lower).empty()) { error("EDBViaLayer_Create: a reference layer name is empty"); return nullptr; }
    Obj* l = new_layer("EDBViaLayer_Create", name, ConductingLayer);
    if (!l) return nullptr;
    l->d["Via"] = 1;
    l->s["UpperRef"] = cstr(upper);
    l->s["LowerRef"] = cstr(lower);
    l->s["Material"] = cstr(mat);
    return l;
}

EXPORT bool EDBViaLayer_SetRefLayer(void* h, void* ref, int32_t isUpper)
{
    LOCK;
    Obj* l = need(h, "EDBViaLayer_SetRefLayer", "Layer");
    Obj* r = need(ref, "EDBViaLayer_SetRefLayer", "Layer");
    if (!l || !r) return false;
    if (!is_via(l) || is_via(r)) { error("EDBViaLayer_SetRefLayer: " + l->name() + " must be a via layer and " + r->name() + " not"); return false; }
    l->s[isUpper ? "UpperRef" : "LowerRef"] = r->name();
    return true;
}

EXPORT int32_t EDBViaLayer_GetRefLayerName(void* h, int32_t upper, StrCb cb)
{
    LOCK;
    Obj* l = need(h, "EDBViaLayer_GetRefLayerName", "Layer");
    ret_str(cb, l ? l->str(upper ? "UpperRef" : "LowerRef") : "");
    return l != nullptr;
}

// ---------------------------------------------------------------- layer collections

EXPORT void* EDBLayerCollection_Create(int32_t mode)
{
    LOCK;
    Obj* lc = make("LayerCollection", nullptr);
    lc->d["Mode"] = mode;
    return lc;
}

EXPORT void* EDBLayerCollection_Clone(void* h) { LOCK; Obj* lc = need(h, "EDBLayerCollection_Clone", "LayerCollection"); return lc ? clone(lc, nullptr) : nullptr; }
// Cleanup frees only a free collection: a layout's belongs to it.
EXPORT void EDBLayerCollection_Cleanup(void* h) { LOCK; if (Obj* lc = live(h); lc && !lc->owner) kill(lc); }
GET_NUM(EDBLayerCollection_GetMode, int32_t, "LayerCollection", "Mode")

// Switching the mode moves no layer: a stack that overlaps is then invalid in laminate mode.
EXPORT bool EDBLayerCollection_SetMode(void* h, int32_t mode)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_SetMode", "LayerCollection");
    if (!lc) return false;
    if (mode < Laminate || mode > MultiZone) { error("EDBLayerCollection_SetMode: no mode " + std::to_string(mode)); return false; }
    lc->d["Mode"] = mode;
    return true;
}

EXPORT bool EDBLayerCollection_IsValid(void* h) { LOCK; Obj* lc = need(h, "EDBLayerCollection_IsValid", "LayerCollection"); return lc && is_valid(lc); }

EXPORT void* EDBLayerCollection_AddLayerTop(void* lc, void* lyr) { LOCK; return insert_copy(lc, lyr, 0, "EDBLayerCollection_AddLayerTop"); }
EXPORT void* EDBLayerCollection_AddLayerBottom(void* lc, void* lyr) { LOCK; return insert_copy(lc, lyr, std::string::npos, "EDBLayerCollection_AddLayerBottom"); }

EXPORT void* EDBLayerCollection_AddLayerAbove(void* lc, void* lyr, const char* above)
{
    LOCK;
    size_t at = index_of_name(lc, above, "EDBLayerCollection_AddLayerAbove");
    return at == std::string::npos ? nullptr : insert_copy(lc, lyr, at, "EDBLayerCollection_AddLayerAbove");
}

EXPORT void* EDBLayerCollection_AddLayerBelow(void* lc, void* lyr, const char* below)
{
    LOCK;
    size_t at = index_of_name(lc, below, "EDBLayerCollection_AddLayerBelow");
    return at == std::string::npos ? nullptr : insert_copy(lc, lyr, at + 1, "EDBLayerCollection_AddLayerBelow");
}

// The layer goes above the first stackup layer lower than its own lower elevation; a via layer, which needs
// its reference layers in the collection, goes above its lower reference.
EXPORT void* EDBLayerCollection_AddStackupLayerAtElevation(void* hlc, void* hlyr)
{
    LOCK;
    const char* fn = "EDBLayerCollection_AddStackupLayerAtElevation";
    Obj* lc = need(hlc, fn, "LayerCollection");
    Obj* lyr = need(hlyr, fn, "Layer");
    if (!lc || !lyr) return nullptr;
    size_t at = std::string::npos;
    if (is_via(lyr)) {
        Obj* down = find_kid(lc, "Layer", lyr->str("LowerRef"));
        if (!down || !find_kid(lc, "Layer", lyr->str("UpperRef"))) {
            error(std::string(fn) + ": the reference layers of " + lyr->name() + " are not in the collection");
            return nullptr;
        }
        at = index_of(lc, down);
    } else {
        double elev = value_num(lyr, "LowerElev");
        for (Obj* l : stack(lc))
            if (lower_of(l) < elev) { at = index_of(lc, l); break; }
    }
    return insert_copy(lc, lyr, at, fn);
}

// Copies of the layers go below the others in list order; names are not checked (IsValid tells).
EXPORT bool EDBLayerCollection_AddLayers(void* h, void** lyrs, int32_t size)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_AddLayers", "LayerCollection");
    if (!lc) return false;
    for (Obj* l : handles(lyrs, size))
        if (l->kind != "Layer") { error("EDBLayerCollection_AddLayers: a " + l->kind + " is no layer"); return false; }
    for (Obj* l : handles(lyrs, size)) assign_id(lc, place_copy(lc, l));
    restack(lc);
    return true;
}

// The top layer by upper elevation and the bottom one by lower elevation among the stackup layers that the
// filter (bit n for LayerType n, 0 for every layer) lets through.
EXPORT bool EDBLayerCollection_GetTopBottomLayers(void* h, int32_t filter, void** top, double* topElev, void** bot, double* botElev)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_GetTopBottomLayers", "LayerCollection");
    *top = *bot = nullptr;
    *topElev = *botElev = 0;
    for (Obj* l : stack(lc)) {
        if (!matches(l, filter)) continue;
        double lo = lower_of(l), hi = lo + thick_of(l);
        if (!*top || hi > *topElev) { *top = l; *topElev = hi; }
        if (!*bot || lo <= *botElev) { *bot = l; *botElev = lo; }
    }
    return *top != nullptr;
}

PRODUCT_PROPS(EDBLayerCollection, "LayerCollection")

// The dielectric layers from start to end (in either order; only dielectrics may lie between) become one
// dielectric layer of the merged name and material with their summed thickness, in the place of the top
// one. The merging method names how the engine mixes permittivities; the stand-in keeps material names.
EXPORT bool EDBLayerCollection_MergeDielectrics(void* h, void* hlayout, const char* start, const char* end, int32_t method,
    const char* mergedName, const char* mergedMat)
{
    LOCK;
    const char* fn = "EDBLayerCollection_MergeDielectrics";
    Obj* lc = need(h, fn, "LayerCollection");
    if (!lc || !need(hlayout, fn, "Layout")) return false;
    Obj* a = find_kid(lc, "Layer", cstr(start));
    Obj* b = find_kid(lc, "Layer", cstr(end));
    if (!a || !b) { error(std::string(fn) + ": no layer " + (a ? cstr(end) : cstr(start))); return false; }
    size_t i = index_of(lc, a), j = index_of(lc, b);
    if (i > j) std::swap(i, j);
    std::vector<Obj*> range;
    for (size_t k = i; k <= j; ++k) {
        Obj* l = lc->children[k];
        if (!in_stack(l)) continue;
        if (l->type != DielectricLayer) { error(std::string(fn) + ": " + l->name() + " is not a dielectric layer"); return false; }
        range.push_back(l);
    }
    if (range.empty()) { error(std::string(fn) + ": no dielectric layer from " + cstr(start) + " to " + cstr(end)); return false; }
    std::string name = cstr(mergedName);
    Obj* taken = find_kid(lc, "Layer", name);
    if (name.empty() || (taken && std::find(range.begin(), range.end(), taken) == range.end())) {
        error(std::string(fn) + ": the name " + name + " is empty or taken");
        return false;
    }
    Obj* merged = range.front();
    std::string thickness = "0";
    for (Obj* l : range) thickness = add_text(thickness, text(l, "Thickness"));
    merged->s["Name"] = name;
    merged->s["Material"] = cstr(mergedMat);
    merged->s["Thickness"] = thickness;
    merged->s["LowerElev"] = text(range.back(), "LowerElev");
    for (size_t k = 1; k < range.size(); ++k) kill(range[k]);
    restack(lc);
    return true;
}

// Each dielectric layer thinner than the threshold goes into the thicker of its dielectric neighbours in the
// stack (a negative threshold picks none); the neighbour keeps its name and material.
EXPORT bool EDBLayerCollection_SimplifyDielectricsForPhi(void* h, void* hdb, double threshold, int32_t method)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_SimplifyDielectricsForPhi", "LayerCollection");
    if (!lc || !need(hdb, "EDBLayerCollection_SimplifyDielectricsForPhi", "Database")) return false;
    for (bool merged = true; merged;) {
        merged = false;
        std::vector<Obj*> st = stack(lc);
        for (size_t k = 0; k < st.size() && !merged; ++k) {
            Obj* thin = st[k];
            if (thin->type != DielectricLayer || thick_of(thin) >= threshold) continue;
            Obj* up = k > 0 && st[k - 1]->type == DielectricLayer ? st[k - 1] : nullptr;
            Obj* down = k + 1 < st.size() && st[k + 1]->type == DielectricLayer ? st[k + 1] : nullptr;
            Obj* into = up && (!down || thick_of(up) >= thick_of(down)) ? up : down;
            if (!into) continue;
            into->s["Thickness"] = add_text(text(into, "Thickness"), text(thin, "Thickness"));
            if (into == up) into->s["LowerElev"] = text(thin, "LowerElev");
            kill(thin);
            merged = true;
        }
    }
    restack(lc);
    return true;
}

// ---------------------------------------------------------------- zones

EXPORT bool EDBLayerCollection_GetZoneIds(void* h, LongVecCb cb)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_GetZoneIds", "LayerCollection");
    std::vector<int64_t> ids;
    if (lc) for (double z : zones(lc)) ids.push_back((int64_t)z);
    ret_longs(cb, ids);
    return lc != nullptr;
}

EXPORT bool EDBLayerCollection_GetZoneName(void* h, int32_t zone, StrCb cb)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_GetZoneName", "LayerCollection");
    if (!lc || !zone_exists(lc, zone, "EDBLayerCollection_GetZoneName")) return false;
    ret_str(cb, lc->str("Zone:" + std::to_string(zone)));
    return true;
}

EXPORT bool EDBLayerCollection_SetZoneName(void* h, int32_t zone, const char* name)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_SetZoneName", "LayerCollection");
    if (!lc || !zone_exists(lc, zone, "EDBLayerCollection_SetZoneName")) return false;
    lc->s["Zone:" + std::to_string(zone)] = cstr(name);
    return true;
}

// A new zone (multizone mode only), named Zone<id>; given a zone to copy, its layers are in the new one too.
EXPORT int32_t EDBLayerCollection_InsertZone(void* h, int32_t copyZone)
{
    LOCK;
    const char* fn = "EDBLayerCollection_InsertZone";
    Obj* lc = need(h, fn, "LayerCollection");
    if (!lc) return -1;
    if ((int)lc->num("Mode") != MultiZone) { error(std::string(fn) + ": the collection is not in multizone mode"); return -1; }
    if (copyZone != -1 && !zone_exists(lc, copyZone, fn)) return -1;
    int32_t id = (int32_t)lc->num("NextZone", 1);
    lc->d["NextZone"] = id + 1;
    zones(lc).push_back(id);
    lc->s["Zone:" + std::to_string(id)] = "Zone" + std::to_string(id);
    if (copyZone != -1)
        for (Obj* l : layers(lc))
            if (has_zone(l, copyZone)) set_zone(l, id, true);
    return id;
}

EXPORT bool EDBLayerCollection_RemoveZone(void* h, int32_t zone)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_RemoveZone", "LayerCollection");
    if (!lc || !zone_exists(lc, zone, "EDBLayerCollection_RemoveZone")) return false;
    set_zone(lc, zone, false);
    lc->s.erase("Zone:" + std::to_string(zone));
    for (Obj* l : layers(lc)) set_zone(l, zone, false);
    return true;
}

EXPORT bool EDBLayerCollection_AddZoneToLayer(void* h, void* hlyr, int32_t zone, int32_t inZone)
{
    LOCK;
    const char* fn = "EDBLayerCollection_AddZoneToLayer";
    Obj* lc = need(h, fn, "LayerCollection");
    Obj* l = need(hlyr, fn, "Layer");
    if (!lc || !l) return false;
    if (l->owner != lc) { error(std::string(fn) + ": the layer " + l->name() + " is not in the collection"); return false; }
    if (!zone_exists(lc, zone, fn)) return false;
    set_zone(l, zone, inZone != 0);
    return true;
}

// ---------------------------------------------------------------- control files

namespace {

bool layer_type(const std::string& name, int32_t& type)
{
    static const std::map<std::string, int32_t> types = {
        {"SignalLayer", 0}, {"DielectricLayer", 1}, {"ConductingLayer", 2}, {"AirlinesLayer", 3}, {"ErrorsLayer", 4},
        {"SymbolLayer", 5}, {"MeasureLayer", 6}, {"AssemblyLayer", 8}, {"SilkscreenLayer", 9}, {"SolderMaskLayer", 10},
        {"SolderPasteLayer", 11}, {"GlueLayer", 12}, {"WirebondLayer", 13}, {"UserLayer", 14},
        {"SIwaveHFSSSolverRegions", 16}, {"PostprocessingLayer", 17}, {"OutlineLayer", 18}};
    auto it = types.find(name);
    if (it == types.end()) return false;
    type = it->second;
    return true;
}

} // namespace

// Reads the layers of a control file (the stand-in's own XML, see README.md "Layer control files") in
// place of the collection's layers. The schema path is not used: the format has no schema.
EXPORT bool EDBLayerCollection_ImportFromControlFile(void* h, const char* file, const char* schemaPath)
{
    LOCK;
    const char* fn = "EDBLayerCollection_ImportFromControlFile";
    Obj* lc = need(h, fn, "LayerCollection");
    if (!lc) return false;
    XmlNode root;
    std::string problem;
    auto fail = [&](const std::string& why) { error(std::string(fn) + ": " + cstr(file) + ": " + why); return false; };
    if (!read_xml_file(cstr(file), root, problem)) return fail(problem);
    if (root.tag != "Stackup") return fail("the root element is not Stackup");
    static const std::map<std::string, int32_t> modes = {{"Laminate", Laminate}, {"Overlapping", Overlapping}, {"MultiZone", MultiZone}};
    int32_t mode = (int32_t)lc->num("Mode");
    if (root.has("Mode")) {
        auto m = modes.find(root.attr("Mode"));
        if (m == modes.end()) return fail("no mode " + root.attr("Mode"));
        mode = m->second;
    }
    std::vector<Obj*> read;
    auto drop = [&](const std::string& why) { for (Obj* l : read) kill(l); return fail(why); };
    for (const XmlNode& t : root.kids) {
        std::string name = t.attr("Name");
        if (name.empty()) return drop("a " + t.tag + " has no name");
        for (Obj* l : read)
            if (l->name() == name) return drop("the name " + name + " is used twice");
        Obj* l = nullptr;
        if (t.tag == "Layer") {
            int32_t type;
            if (!layer_type(t.attr("Type", "SignalLayer"), type)) return drop("no layer type " + t.attr("Type"));
            l = new_layer(fn, name.c_str(), type);
            l->s["Thickness"] = t.attr("Thickness", "0");
            l->s["LowerElev"] = t.attr("Elevation", "0");
            l->s["Material"] = t.attr("Material");
            l->s["FillMaterial"] = t.attr("FillMaterial");
        } else if (t.tag == "ViaLayer") {
            l = new_layer(fn, name.c_str(), ConductingLayer);
            l->d["Via"] = 1;
            l->s["UpperRef"] = t.attr("Upper");
            l->s["LowerRef"] = t.attr("Lower");
            l->s["Material"] = t.attr("Material");
        } else return drop("unknown element " + t.tag);
        read.push_back(l);
    }
    for (Obj* l : layers(lc)) kill(l);
    lc->d["Mode"] = mode;
    for (Obj* l : read) {
        l->owner = lc;
        lc->children.push_back(l);
        assign_id(lc, l);
    }
    restack(lc);
    return true;
}

// ---------------------------------------------------------------- layer iterator

EXPORT void* EDBLayerCollection_Begin(void* h, int32_t filter)
{
    LOCK;
    Obj* lc = need(h, "EDBLayerCollection_Begin", "LayerCollection");
    Obj* it = make("Iterator", nullptr);
    for (Obj* l : layers(lc))
        if (matches(l, filter)) it->items.push_back(l);
    return it;
}

EXPORT void EDBLayerIter_MoveNext(void* h) { LOCK; if (Obj* it = live(h)) ++it->pos; }

EXPORT void* EDBLayerIter_GetLayer(void* h)
{
    LOCK;
    Obj* it = live(h);
    return it && it->pos < it->items.size() ? live(it->items[it->pos]) : nullptr;
}

DELETE_FN(EDBLayerIter_Cleanup)

// ---------------------------------------------------------------- the layout's stackup

static Obj* layout_collection(Obj* layout, bool create)
{
    for (Obj* lc : kids(layout, "LayerCollection")) return lc;
    return create && layout ? make("LayerCollection", layout) : nullptr;
}

Obj* layout_layer(Obj* layout, const std::string& name) { return find_kid(layout_collection(layout, false), "Layer", name); }

EXPORT void* EDBLayout_GetLayerCollection(void* h) { LOCK; return layout_collection(need(h, "EDBLayout_GetLayerCollection", "Layout"), true); }

// The layout keeps its own collection object; a valid collection handed in replaces its content. A layer
// whose id the stored collection has keeps its object (so references to it stay), the others are copied.
EXPORT bool EDBLayout_SetLayerCollection(void* h, void* hlc)
{
    LOCK;
    Obj* layout = need(h, "EDBLayout_SetLayerCollection", "Layout");
    Obj* lc = need(hlc, "EDBLayout_SetLayerCollection", "LayerCollection");
    if (!layout || !lc) return false;
    if (!is_valid(lc)) { error("EDBLayout_SetLayerCollection: the layer collection is not valid"); return false; }
    Obj* mine = layout_collection(layout, true);
    if (mine == lc) return true;
    std::map<int64_t, Obj*> old;
    for (Obj* l : layers(mine)) old[(int64_t)l->num("LayerId", -1)] = l;
    std::vector<Obj*> order;
    for (Obj* l : layers(lc)) {
        auto it = old.find((int64_t)l->num("LayerId", -1));
        Obj* o;
        if (it != old.end() && it->second) {
            o = it->second;
            it->second = nullptr;
            o->type = l->type;
            o->s = l->s;
            o->d = l->d;
            o->r = l->r;
            o->v = l->v;
        } else o = clone(l, mine);
        order.push_back(o);
    }
    for (auto& [id, l] : old) kill(l);
    mine->children = order;
    mine->s = lc->s;
    mine->d = lc->d;
    mine->v = lc->v;
    return true;
}

// ---------------------------------------------------------------- layer maps

EXPORT void* EDBLayerMap_Create(int32_t direction)
{
    LOCK;
    if (direction < 0 || direction > 2) { error("EDBLayerMap_Create: no unique direction " + std::to_string(direction)); return nullptr; }
    Obj* m = make("LayerMap", nullptr);
    m->d["Direction"] = direction;
    return m;
}

EXPORT void EDBLayerMap_Delete(void* h) { LOCK; if (Obj* m = live(h); m && !m->owner) kill(m); }
EXPORT void EDBLayerMap_Clear(void* h) { LOCK; if (Obj* m = need(h, "EDBLayerMap_Clear", "LayerMap")) m->v.clear(); }

// Sets from -> to; a mapping that the direction makes unique (forward: from one layer, backward: to one
// layer, two-way: both) replaces the one it had.
EXPORT bool EDBLayerMap_SetMapping(void* h, int32_t from, int32_t to)
{
    LOCK;
    Obj* m = need(h, "EDBLayerMap_SetMapping", "LayerMap");
    if (!m) return false;
    int dir = (int)m->num("Direction");
    auto& f = m->v["From"];
    auto& t = m->v["To"];
    for (size_t k = f.size(); k-- > 0;)
        if ((f[k] == from && t[k] == to) || (f[k] == from && dir != 1) || (t[k] == to && dir != 0)) {
            f.erase(f.begin() + k);
            t.erase(t.begin() + k);
        }
    f.push_back(from);
    t.push_back(to);
    return true;
}

static bool mappings(void* h, const char* fn, int32_t id, bool forward, LongVecCb cb)
{
    Obj* m = need(h, fn, "LayerMap");
    std::vector<int64_t> out;
    if (m) {
        auto& f = m->v["From"];
        auto& t = m->v["To"];
        for (size_t k = 0; k < f.size(); ++k)
            if ((forward ? f[k] : t[k]) == id) out.push_back((int64_t)(forward ? t[k] : f[k]));
    }
    ret_longs(cb, out);
    return m != nullptr;
}

EXPORT bool EDBLayerMap_GetMappingsForward(void* h, int32_t from, LongVecCb cb) { LOCK; return mappings(h, "EDBLayerMap_GetMappingsForward", from, true, cb); }
EXPORT bool EDBLayerMap_GetMappingsBackward(void* h, int32_t to, LongVecCb cb) { LOCK; return mappings(h, "EDBLayerMap_GetMappingsBackward", to, false, cb); }
