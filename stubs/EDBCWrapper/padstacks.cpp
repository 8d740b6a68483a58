// Stand-in for the native engine library EDBCWrapper (see README.md): padstack definitions
// (Definition/PadstackDef.cs), their data (Definition/PadstackDefData.cs), padstack instances
// (Cell/Primitive/PadstackInstance.cs) and Layout.ConvertPrimitivestoVias (EDBLayout_ConvertPrimitivestoPins).
//
// Padstack definition: a "PadstackDef" child of the database with s["Name"]; its data is its one
// "PadstackDefData" child. SetData puts a copy of the data given in its place; GetData hands out an unowned
// copy (IsEDBHandleOwner true, so the C# finalizer's Cleanup deletes it). Data made by
// EDBPadstackDefData_Create or Clone is unowned too.
// Padstack definition data:
// - s["Material"], d["HoleRange"] (PadstackHoleRange), s["Plating"] (a Value's text), d["SolderBallShape"],
//   d["SolderBallPlacement"], s["SolderBallDiameter1"], s["SolderBallDiameter2"], s["SolderBallMaterial"];
// - its layers: "PadLayer" children with s["Name"], in the order added; a layer id is the layer's index in
//   that order;
// - a pad: a "Pad" child of its "PadLayer" (the hole: of the data itself), type = PadType, d["Geometry"] =
//   PadGeometryType, d["Count"] parameters kept as Value texts s["P0"], s["P1"] ..., s["OffsetX"],
//   s["OffsetY"], s["Rotation"]; a polygonal pad (Geometry = Polygon) keeps a copy of its polygon as its one
//   child. No "Pad" child: no geometry. Texts evaluate in the database's variable server, or, for data
//   in no database, in the server of the Value given (store.h evaluation_server).
// Padstack instance: a "PadstackInstance" child of the layout, d["ObjType"] = LayoutObjType.PadstackInstance,
// s["Name"], r["Def"], r["Net"], s["X"], s["Y"], s["Rotation"] (Value texts; rotation in radians),
// the layer range s["FromLayer"]/s["ToLayer"] and s["SolderBallLayer"] as layer names of the layout's
// stackup, r["LayerMap"] (a copy of the map given, kept as a child), d["IsLayoutPin"], d["HoleOverride"]
// with s["HoleDiameter"], and per side (Top, Bottom) d["BackDrill.<side>.Type"] (BackDrillType) with
// s["BackDrill.<side>.Layer"] (layer name) or s["BackDrill.<side>.Depth"], and s["BackDrill.<side>.Diameter"].
// References held by other areas:
// - a pin group ("PinGroup" child of the layout) keeps its pins as v["PinIds"], the ids of its padstack
//   instances in order;
// - a padstack-instance terminal (kind "Terminal" in the layout) refers to its instance as
//   r["PadstackInstance"].
#include <cmath>

#include "geometry.h"

#include <algorithm>

enum { OT_PadstackInstance = 1 };
enum PadTypeNum { PT_Regular = 0, PT_Anti = 1, PT_Thermal = 2, PT_Hole = 3 };
enum PadGeom {
    PG_NoGeometry = 0, PG_Circle, PG_Square, PG_Rectangle, PG_Oval, PG_Bullet, PG_NSidedPolygon, PG_Polygon,
    PG_Round45, PG_Round90, PG_Square45, PG_Square90, PG_Invalid
};
enum BackDrillNum { BD_NoDrill = 0, BD_Layer = 1, BD_Depth = 2 };

// ---------------------------------------------------------------- padstack definitions

static Obj* def_data(Obj* def)
{
    for (Obj* c : kids(def, "PadstackDefData")) return c;
    return make("PadstackDefData", def);
}

EXPORT void* EDBPadstackDef_Create(void* hdb, const char* name)
{
    LOCK;
    if (!need(hdb, "EDBPadstackDef_Create", "Database")) return nullptr;
    Obj* def = create_named(hdb, "EDBPadstackDef_Create", "PadstackDef", name);
    if (def) def_data(def);
    return def;
}

FIND_NAMED(EDBPadstackDef_FindByName, "Database", "PadstackDef")

EXPORT bool EDBPadstackDef_Delete(void* h)
{
    LOCK;
    Obj* def = live(h);
    if (!def || def->kind != "PadstackDef") return false;
    kill(def);
    return true;
}

GET_STR(EDBPadstackDef_GetName, bool, "PadstackDef", "Name")

EXPORT bool EDBPadstackDef_SetData(void* h, void* hData)
{
    LOCK;
    Obj* def = need(h, "EDBPadstackDef_SetData", "PadstackDef");
    Obj* data = def ? need(hData, "EDBPadstackDef_SetData", "PadstackDefData") : nullptr;
    if (!data) return false;
    if (data->owner == def) return true;
    Obj* copy = clone(data, def);
    copy->r.erase("Server");
    for (Obj* old : kids(def, "PadstackDefData"))
        if (old != copy) kill(old);
    return true;
}

EXPORT void* EDBPadstackDef_GetData(void* h)
{
    LOCK;
    Obj* def = need(h, "EDBPadstackDef_GetData", "PadstackDef");
    if (!def) return nullptr;
    Obj* data = def_data(def);
    return free_copy(data);
}

EXPORT void EDBPadstackDef_Cleanup(void* h) {}
IS_SAME(EDBPadstackDef_IsSameAs, bool)

// ---------------------------------------------------------------- padstack definition data

EXPORT void* EDBPadstackDefData_Create() { LOCK; return make("PadstackDefData", nullptr); }

EXPORT void* EDBPadstackDefData_Clone(void* h)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_Clone", "PadstackDefData");
    return data ? free_copy(data) : nullptr;
}

// Only free data is deleted: a definition's own data stays with the definition.
EXPORT void EDBPadstackDefData_Cleanup(void* h)
{
    LOCK;
    Obj* data = live(h);
    if (data && data->kind == "PadstackDefData" && !data->owner) kill(data);
}

EXPORT bool EDBPadstackDefData_IsEDBHandleOwner(void* h)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_IsEDBHandleOwner", "PadstackDefData");
    return data && !data->owner;
}

GET_STR(EDBPadstackDefData_GetMaterial, bool, "PadstackDefData", "Material")
SET_STR(EDBPadstackDefData_SetMaterial, bool, "PadstackDefData", "Material")

EXPORT bool EDBPadstackDefData_GetLayerNames(void* h, StrCb cb)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetLayerNames", "PadstackDefData");
    std::vector<std::string> names;
    for (Obj* l : kids(data, "PadLayer")) names.push_back(l->name());
    ret_str(cb, list_xml(names));
    return data != nullptr;
}

EXPORT bool EDBPadstackDefData_GetLayerIds(void* h, LongVecCb cb)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetLayerIds", "PadstackDefData");
    std::vector<int64_t> ids;
    for (size_t i = 0; i < kids(data, "PadLayer").size(); ++i) ids.push_back((int64_t)i);
    ret_longs(cb, ids);
    return data != nullptr;
}

// Adds the names the data does not have yet, in the order given.
EXPORT bool EDBPadstackDefData_AddLayers(void* h, const char* block)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_AddLayers", "PadstackDefData");
    if (!data) return false;
    for (const std::string& name : block_list(block))
        if (!name.empty() && !find_kid(data, "PadLayer", name)) make("PadLayer", data)->s["Name"] = name;
    return true;
}

// The number of parameters each pad geometry takes; -1: not set through parameters.
static int param_count(int32_t geom)
{
    switch (geom) {
    case PG_NoGeometry: return 0;
    case PG_Circle: case PG_Square: return 1;                    // diameter; side
    case PG_Rectangle: case PG_NSidedPolygon: return 2;          // x and y size; size and number of sides
    case PG_Oval: case PG_Bullet: return 3;                      // x size, y size, corner radius
    case PG_Round45: case PG_Round90: case PG_Square45: case PG_Square90: return 3; // inner, channel width, gap
    default: return -1;
    }
}

// Where the pad of that layer (by name, else by id) and type lives: the hole in the data itself, any other
// pad in its layer. Records an error and gives null for an unknown pad type or layer.
static Obj* pad_owner(Obj* data, const char* layerName, int32_t layerId, int32_t padType, const char* fn)
{
    if (!data) return nullptr;
    if (padType < PT_Regular || padType > PT_Hole) {
        error(std::string(fn) + ": unknown pad type " + std::to_string(padType));
        return nullptr;
    }
    if (padType == PT_Hole) return data;
    std::vector<Obj*> layers = kids(data, "PadLayer");
    Obj* layer = layerName ? find_kid(data, "PadLayer", layerName)
                           : layerId >= 0 && layerId < (int32_t)layers.size() ? layers[layerId] : nullptr;
    if (!layer)
        error(std::string(fn) + ": the padstack has no layer " + (layerName ? std::string(layerName) : std::to_string(layerId)));
    return layer;
}

static Obj* find_pad(Obj* owner, int32_t padType)
{
    for (Obj* p : kids(owner, "Pad", padType)) return p;
    return nullptr;
}

// A fresh pad of that type in owner (the old one goes), or none for NoGeometry.
static Obj* new_pad(Obj* owner, int32_t padType, int32_t geom)
{
    if (Obj* old = find_pad(owner, padType)) kill(old);
    if (geom == PG_NoGeometry) return nullptr;
    Obj* pad = make("Pad", owner, padType);
    pad->d["Geometry"] = geom;
    return pad;
}

static bool check_geometry(int32_t geom, int32_t count, const char* fn)
{
    int want = param_count(geom);
    if (want < 0) {
        error(std::string(fn) + ": geometry type " + std::to_string(geom) + " is not set through parameters");
        return false;
    }
    if (count != want) {
        error(std::string(fn) + ": geometry type " + std::to_string(geom) + " takes " + std::to_string(want) +
              " parameters, not " + std::to_string(count));
        return false;
    }
    return true;
}

EXPORT bool EDBPadstackDefData_SetPadParameters(void* h, const char* layerName, int32_t layerId, int32_t padType,
    int32_t geom, const double* params, int32_t size, double offsetX, double offsetY, double rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetPadParameters";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    if (!owner || !check_geometry(geom, size, fn)) return false;
    if (Obj* pad = new_pad(owner, padType, geom)) {
        for (int32_t i = 0; i < size; ++i) pad->s["P" + std::to_string(i)] = fmt(params[i]);
        pad->d["Count"] = size;
        pad->s["OffsetX"] = fmt(offsetX);
        pad->s["OffsetY"] = fmt(offsetY);
        pad->s["Rotation"] = fmt(rotation);
    }
    return true;
}

EXPORT bool EDBPadstackDefData_SetPadParametersValue(void* h, const char* layerName, int32_t layerId, int32_t padType,
    int32_t geom, void** params, int32_t count, void* offsetX, void* offsetY, void* rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetPadParametersValue";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    if (!owner || !check_geometry(geom, count, fn)) return false;
    if (Obj* pad = new_pad(owner, padType, geom)) {
        for (int32_t i = 0; i < count; ++i) set_value(pad, "P" + std::to_string(i), params[i]);
        pad->d["Count"] = count;
        set_value(pad, "OffsetX", offsetX);
        set_value(pad, "OffsetY", offsetY);
        set_value(pad, "Rotation", rotation);
    }
    return true;
}

EXPORT bool EDBPadstackDefData_GetPadParameters(void* h, const char* layerName, int32_t layerId, int32_t padType,
    int32_t* geom, DblVecCb cb, double* offsetX, double* offsetY, double* rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_GetPadParameters";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    Obj* pad = find_pad(owner, padType);
    std::vector<double> values;
    for (int i = 0; pad && i < (int)pad->num("Count"); ++i) values.push_back(value_num(pad, "P" + std::to_string(i)));
    if (geom) *geom = pad ? (int32_t)pad->num("Geometry") : PG_NoGeometry;
    if (offsetX) *offsetX = pad ? value_num(pad, "OffsetX") : 0;
    if (offsetY) *offsetY = pad ? value_num(pad, "OffsetY") : 0;
    if (rotation) *rotation = pad ? value_num(pad, "Rotation") : 0;
    ret_dbls(cb, values);
    return owner != nullptr;
}

EXPORT bool EDBPadstackDefData_GetPadParametersValue(void* h, const char* layerName, int32_t layerId, int32_t padType,
    int32_t* geom, LongVecCb cb, void** offsetX, void** offsetY, void** rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_GetPadParametersValue";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    if (geom) *geom = PG_NoGeometry;
    if (!owner) return false;
    Obj* pad = find_pad(owner, padType);
    std::vector<Obj*> values;
    for (int i = 0; pad && i < (int)pad->num("Count"); ++i) values.push_back(get_value(pad, "P" + std::to_string(i)));
    if (geom && pad) *geom = (int32_t)pad->num("Geometry");
    // With no pad, the offsets and rotation are zero Values of the data's context.
    Obj* src = pad ? pad : owner;
    if (offsetX) *offsetX = pad ? get_value(src, "OffsetX") : new_value("0", evaluation_server(src));
    if (offsetY) *offsetY = pad ? get_value(src, "OffsetY") : new_value("0", evaluation_server(src));
    if (rotation) *rotation = pad ? get_value(src, "Rotation") : new_value("0", evaluation_server(src));
    ret_objs(cb, values);
    return true;
}

EXPORT bool EDBPadstackDefData_SetPolygonalPadParameters(void* h, const char* layerName, int32_t layerId,
    int32_t padType, void* polygon, double offsetX, double offsetY, double rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetPolygonalPadParameters";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    Obj* poly = owner ? need(polygon, fn, "PolygonData") : nullptr;
    if (!poly) return false;
    Obj* pad = new_pad(owner, padType, PG_Polygon);
    poly_copy(poly, pad);
    pad->s["OffsetX"] = fmt(offsetX);
    pad->s["OffsetY"] = fmt(offsetY);
    pad->s["Rotation"] = fmt(rotation);
    return true;
}

EXPORT bool EDBPadstackDefData_SetPolygonalPadParametersValue(void* h, const char* layerName, int32_t layerId,
    int32_t padType, void* polygon, void* offsetX, void* offsetY, void* rotation)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetPolygonalPadParametersValue";
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    Obj* poly = owner ? need(polygon, fn, "PolygonData") : nullptr;
    if (!poly) return false;
    Obj* pad = new_pad(owner, padType, PG_Polygon);
    poly_copy(poly, pad);
    set_value(pad, "OffsetX", offsetX);
    set_value(pad, "OffsetY", offsetY);
    set_value(pad, "Rotation", rotation);
    return true;
}

// The polygon pad of that layer and type; false (no message) when the pad is not a polygon.
static Obj* polygon_pad(void* h, const char* layerName, int32_t layerId, int32_t padType, const char* fn)
{
    Obj* owner = pad_owner(need(h, fn, "PadstackDefData"), layerName, layerId, padType, fn);
    Obj* pad = find_pad(owner, padType);
    return pad && pad->num("Geometry") == PG_Polygon && !pad->children.empty() ? pad : nullptr;
}

EXPORT bool EDBPadstackDefData_GetPolygonalPadParameters(void* h, const char* layerName, int32_t layerId,
    int32_t padType, void** polygon, double* offsetX, double* offsetY, double* rotation)
{
    LOCK;
    Obj* pad = polygon_pad(h, layerName, layerId, padType, "EDBPadstackDefData_GetPolygonalPadParameters");
    if (polygon) *polygon = pad ? poly_copy(pad->children[0]) : nullptr;
    if (offsetX) *offsetX = pad ? value_num(pad, "OffsetX") : 0;
    if (offsetY) *offsetY = pad ? value_num(pad, "OffsetY") : 0;
    if (rotation) *rotation = pad ? value_num(pad, "Rotation") : 0;
    return pad != nullptr;
}

EXPORT bool EDBPadstackDefData_GetPolygonalPadParametersValue(void* h, const char* layerName, int32_t layerId,
    int32_t padType, void** polygon, void** offsetX, void** offsetY, void** rotation)
{
    LOCK;
    Obj* pad = polygon_pad(h, layerName, layerId, padType, "EDBPadstackDefData_GetPolygonalPadParametersValue");
    if (!pad) return false;
    if (polygon) *polygon = poly_copy(pad->children[0]);
    if (offsetX) *offsetX = get_value(pad, "OffsetX");
    if (offsetY) *offsetY = get_value(pad, "OffsetY");
    if (rotation) *rotation = get_value(pad, "Rotation");
    return true;
}

static bool in_range(int32_t x, int32_t lo, int32_t hi, const char* what, const char* fn)
{
    if (x >= lo && x <= hi) return true;
    error(std::string(fn) + ": " + std::to_string(x) + " is no " + what);
    return false;
}

GET_NUM(EDBPadstackDefData_GetHoleRange, int32_t, "PadstackDefData", "HoleRange")

EXPORT bool EDBPadstackDefData_SetHoleRange(void* h, int32_t range)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetHoleRange";
    Obj* data = need(h, fn, "PadstackDefData");
    if (!data || !in_range(range, 0, 3, "hole range", fn)) return false;
    data->d["HoleRange"] = range;
    return true;
}

EXPORT double EDBPadstackDefData_GetPlatingPercentage(void* h)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetPlatingPercentage", "PadstackDefData");
    return data ? value_num(data, "Plating") : 0;
}

EXPORT bool EDBPadstackDefData_GetPlatingPercentageValue(void* h, void** val)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetPlatingPercentageValue", "PadstackDefData");
    if (val) *val = data ? get_value(data, "Plating") : nullptr;
    return data != nullptr;
}

// A percentage: 0 to 100.
EXPORT bool EDBPadstackDefData_SetPlatingPercentage(void* h, void* val)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetPlatingPercentage";
    Obj* data = need(h, fn, "PadstackDefData");
    if (!data) return false;
    double pct = eval_or_zero(value_text(val), value_server(val) ? value_server(val) : evaluation_server(data));
    if (pct < 0 || pct > 100) { error(std::string(fn) + ": the plating percentage " + fmt(pct) + " is not in 0..100"); return false; }
    set_value(data, "Plating", val);
    return true;
}

GET_NUM(EDBPadstackDefData_GetSolderBallShape, int32_t, "PadstackDefData", "SolderBallShape")
GET_NUM(EDBPadstackDefData_GetSolderBallPlacement, int32_t, "PadstackDefData", "SolderBallPlacement")

EXPORT bool EDBPadstackDefData_SetSolderBallShape(void* h, int32_t shape)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetSolderBallShape";
    Obj* data = need(h, fn, "PadstackDefData");
    if (!data || !in_range(shape, 0, 2, "solder ball shape", fn)) return false;
    data->d["SolderBallShape"] = shape;
    return true;
}

EXPORT bool EDBPadstackDefData_SetSolderBallPlacement(void* h, int32_t placement)
{
    LOCK;
    const char* fn = "EDBPadstackDefData_SetSolderBallPlacement";
    Obj* data = need(h, fn, "PadstackDefData");
    if (!data || !in_range(placement, 0, 1, "solder ball placement", fn)) return false;
    data->d["SolderBallPlacement"] = placement;
    return true;
}

EXPORT bool EDBPadstackDefData_GetSolderBallParam(void* h, double* d1, double* d2)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetSolderBallParam", "PadstackDefData");
    if (d1) *d1 = data ? value_num(data, "SolderBallDiameter1") : 0;
    if (d2) *d2 = data ? value_num(data, "SolderBallDiameter2") : 0;
    return data != nullptr;
}

EXPORT bool EDBPadstackDefData_GetSolderBallParamValue(void* h, void** d1, void** d2)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_GetSolderBallParamValue", "PadstackDefData");
    if (d1) *d1 = data ? get_value(data, "SolderBallDiameter1") : nullptr;
    if (d2) *d2 = data ? get_value(data, "SolderBallDiameter2") : nullptr;
    return data != nullptr;
}

EXPORT bool EDBPadstackDefData_SetSolderBallParam(void* h, void* d1, void* d2)
{
    LOCK;
    Obj* data = need(h, "EDBPadstackDefData_SetSolderBallParam", "PadstackDefData");
    if (!data) return false;
    set_value(data, "SolderBallDiameter1", d1);
    set_value(data, "SolderBallDiameter2", d2);
    return true;
}

GET_STR(EDBPadstackDefData_GetSolderBallMaterial, bool, "PadstackDefData", "SolderBallMaterial")
SET_STR(EDBPadstackDefData_SetSolderBallMaterial, bool, "PadstackDefData", "SolderBallMaterial")

// ---------------------------------------------------------------- padstack instances

static Obj* inst_of(void* h, const char* fn) { return need(h, fn, "PadstackInstance"); }
static Obj* layout_of(Obj* o) { return ancestor(o, "Layout"); }

// The name of a live layer that the layout's stackup has; otherwise an error and false.
static bool stackup_layer_name(Obj* layout, void* hLayer, const char* fn, std::string& name)
{
    Obj* layer = need(hLayer, fn, "Layer");
    if (!layer) return false;
    name = layer->name();
    if (!layout_layer(layout, name)) {
        error(std::string(fn) + ": the layout has no layer " + name);
        return false;
    }
    return true;
}

static void* layer_handle(Obj* inst, const std::string& key)
{
    std::string name = inst->str(key);
    return name.empty() ? nullptr : layout_layer(layout_of(inst), name);
}

EXPORT void* EDBPadstackInst_Create(void* hLayout, void* hDef, void* hNet, void* hFrom, void* hTo)
{
    LOCK;
    const char* fn = "EDBPadstackInst_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* def = layout ? need(hDef, fn, "PadstackDef") : nullptr;
    if (!def) return nullptr;
    if (ancestor(def, "Database") != ancestor(layout, "Database")) {
        error(std::string(fn) + ": the padstack definition " + def->name() + " is in another database");
        return nullptr;
    }
    Obj* net = hNet ? need(hNet, fn, "Net") : nullptr;
    if (hNet && !net) return nullptr;
    if (net && layout_of(net) != layout) { error(std::string(fn) + ": the net " + net->name() + " is in another layout"); return nullptr; }
    std::string from, to;
    if (!stackup_layer_name(layout, hFrom, fn, from) || !stackup_layer_name(layout, hTo, fn, to)) return nullptr;
    Obj* inst = make("PadstackInstance", layout);
    inst->d["ObjType"] = OT_PadstackInstance;
    inst->r["Def"] = def;
    inst->r["Net"] = net;
    inst->s["FromLayer"] = from;
    inst->s["ToLayer"] = to;
    return inst;
}

GET_REF(EDBPadstackInst_GetPadstackDef, "PadstackInstance", "Def")
GET_STR(EDBPadstackInst_GetName, bool, "PadstackInstance", "Name")

// A non-empty name that no other padstack instance of the layout has.
EXPORT bool EDBPadstackInst_SetName(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBPadstackInst_SetName";
    Obj* inst = inst_of(h, fn);
    if (!inst) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(inst->owner, "PadstackInstance", n);
    if (n.empty() || (other && other != inst)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    inst->s["Name"] = n;
    return true;
}

EXPORT bool EDBPadstackInst_GetRange(void* h, void** from, void** to)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetRange");
    if (from) *from = inst ? layer_handle(inst, "FromLayer") : nullptr;
    if (to) *to = inst ? layer_handle(inst, "ToLayer") : nullptr;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_SetRange(void* h, void* hFrom, void* hTo)
{
    LOCK;
    const char* fn = "EDBPadstackInst_SetRange";
    Obj* inst = inst_of(h, fn);
    std::string from, to;
    if (!inst || !stackup_layer_name(layout_of(inst), hFrom, fn, from) || !stackup_layer_name(layout_of(inst), hTo, fn, to)) return false;
    inst->s["FromLayer"] = from;
    inst->s["ToLayer"] = to;
    return true;
}

EXPORT void* EDBPadstackInst_GetSolderBallLayer(void* h)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetSolderBallLayer");
    return inst ? layer_handle(inst, "SolderBallLayer") : nullptr;
}

// A null layer takes the solder ball off.
EXPORT bool EDBPadstackInst_SetSolderBallLayer(void* h, void* hLayer)
{
    LOCK;
    const char* fn = "EDBPadstackInst_SetSolderBallLayer";
    Obj* inst = inst_of(h, fn);
    std::string name;
    if (!inst || (hLayer && !stackup_layer_name(layout_of(inst), hLayer, fn, name))) return false;
    inst->s["SolderBallLayer"] = name;
    return true;
}

EXPORT void* EDBPadstackInst_GetLayerMapping(void* h)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetLayerMapping");
    return inst ? inst->ref("LayerMap") : nullptr;
}

// Keeps a copy of the map; a null map removes it.
EXPORT bool EDBPadstackInst_SetLayerMapping(void* h, void* hMap)
{
    LOCK;
    const char* fn = "EDBPadstackInst_SetLayerMapping";
    Obj* inst = inst_of(h, fn);
    Obj* map = inst && hMap ? need(hMap, fn, "LayerMap") : nullptr;
    if (!inst || (hMap && !map)) return false;
    if (map == inst->ref("LayerMap")) return true;
    if (Obj* old = inst->ref("LayerMap")) kill(old);
    inst->r["LayerMap"] = map ? clone(map, inst) : nullptr;
    return true;
}

EXPORT bool EDBPadstackInst_GetPosRot(void* h, double* x, double* y, double* rot)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetPosRot");
    if (x) *x = inst ? value_num(inst, "X") : 0;
    if (y) *y = inst ? value_num(inst, "Y") : 0;
    if (rot) *rot = inst ? value_num(inst, "Rotation") : 0;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_SetPosRot(void* h, double x, double y, double rot)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_SetPosRot");
    if (!inst) return false;
    inst->s["X"] = fmt(x);
    inst->s["Y"] = fmt(y);
    inst->s["Rotation"] = fmt(rot);
    return true;
}

EXPORT bool EDBPadstackInst_GetPosRotValue(void* h, void** x, void** y, void** rot)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetPosRotValue");
    if (x) *x = inst ? get_value(inst, "X") : nullptr;
    if (y) *y = inst ? get_value(inst, "Y") : nullptr;
    if (rot) *rot = inst ? get_value(inst, "Rotation") : nullptr;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_SetPosRotValue(void* h, void* x, void* y, void* rot)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_SetPosRotValue");
    if (!inst) return false;
    set_value(inst, "X", x);
    set_value(inst, "Y", y);
    set_value(inst, "Rotation", rot);
    return true;
}

EXPORT bool EDBPadstackInst_GetHoleOverrides(void* h, bool* isOverride, double* diameter)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetHoleOverrides");
    if (isOverride) *isOverride = inst && inst->num("HoleOverride");
    if (diameter) *diameter = inst ? value_num(inst, "HoleDiameter") : 0;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_SetHoleOverrides(void* h, int32_t isOverride, double diameter)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_SetHoleOverrides");
    if (!inst) return false;
    inst->d["HoleOverride"] = isOverride != 0;
    inst->s["HoleDiameter"] = fmt(diameter);
    return true;
}

EXPORT bool EDBPadstackInst_GetHoleOverridesValue(void* h, bool* isOverride, void** diameter)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetHoleOverridesValue");
    if (isOverride) *isOverride = inst && inst->num("HoleOverride");
    if (diameter) *diameter = inst ? get_value(inst, "HoleDiameter") : nullptr;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_SetHoleOverridesValue(void* h, int32_t isOverride, void* diameter)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_SetHoleOverridesValue");
    if (!inst) return false;
    inst->d["HoleOverride"] = isOverride != 0;
    set_value(inst, "HoleDiameter", diameter);
    return true;
}

GET_NUM(EDBPadstackInst_GetIsLayoutPin, bool, "PadstackInstance", "IsLayoutPin")
SET_NUM(EDBPadstackInst_SetIsLayoutPin, bool, int32_t, "PadstackInstance", "IsLayoutPin")

// ---------------------------------------------------------------- back drills

static std::string drill_key(int32_t fromBottom, const char* what)
{
    return std::string("BackDrill.") + (fromBottom ? "Bottom." : "Top.") + what;
}

EXPORT int32_t EDBPadstackInst_GetBackDrillType(void* h, int32_t fromBottom)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetBackDrillType");
    return inst ? (int32_t)inst->num(drill_key(fromBottom, "Type")) : BD_NoDrill;
}

// A null layer takes the back drill of that side off.
static bool set_drill_layer(void* h, void* hLayer, int32_t fromBottom, const char* fn, Obj*& inst)
{
    inst = inst_of(h, fn);
    std::string name;
    if (!inst || (hLayer && !stackup_layer_name(layout_of(inst), hLayer, fn, name))) return false;
    inst->d[drill_key(fromBottom, "Type")] = hLayer ? BD_Layer : BD_NoDrill;
    inst->s[drill_key(fromBottom, "Layer")] = name;
    inst->s.erase(drill_key(fromBottom, "Depth"));
    return true;
}

EXPORT bool EDBPadstackInst_SetBackDrillByLayer(void* h, void* hLayer, double diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst;
    if (!set_drill_layer(h, hLayer, fromBottom, "EDBPadstackInst_SetBackDrillByLayer", inst)) return false;
    inst->s[drill_key(fromBottom, "Diameter")] = fmt(diameter);
    return true;
}

EXPORT bool EDBPadstackInst_SetBackDrillByLayerValue(void* h, void* hLayer, void* diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst;
    if (!set_drill_layer(h, hLayer, fromBottom, "EDBPadstackInst_SetBackDrillByLayerValue", inst)) return false;
    set_value(inst, drill_key(fromBottom, "Diameter"), diameter);
    return true;
}

// The instance when its back drill on that side is of that type; false without a message otherwise.
static Obj* drilled(void* h, int32_t fromBottom, int32_t type, const char* fn)
{
    Obj* inst = inst_of(h, fn);
    return inst && inst->num(drill_key(fromBottom, "Type")) == type ? inst : nullptr;
}

EXPORT bool EDBPadstackInst_GetBackDrillByLayer(void* h, void** layer, double* diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = drilled(h, fromBottom, BD_Layer, "EDBPadstackInst_GetBackDrillByLayer");
    if (layer) *layer = inst ? layer_handle(inst, drill_key(fromBottom, "Layer")) : nullptr;
    if (diameter) *diameter = inst ? value_num(inst, drill_key(fromBottom, "Diameter")) : 0;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_GetBackDrillByLayerValue(void* h, void** layer, void** diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = drilled(h, fromBottom, BD_Layer, "EDBPadstackInst_GetBackDrillByLayerValue");
    if (!inst) return false;
    if (layer) *layer = layer_handle(inst, drill_key(fromBottom, "Layer"));
    if (diameter) *diameter = get_value(inst, drill_key(fromBottom, "Diameter"));
    return true;
}

static Obj* set_drill_depth(void* h, int32_t fromBottom, const char* fn)
{
    Obj* inst = inst_of(h, fn);
    if (!inst) return nullptr;
    inst->d[drill_key(fromBottom, "Type")] = BD_Depth;
    inst->s.erase(drill_key(fromBottom, "Layer"));
    return inst;
}

EXPORT bool EDBPadstackInst_SetBackDrillByDepth(void* h, double depth, double diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = set_drill_depth(h, fromBottom, "EDBPadstackInst_SetBackDrillByDepth");
    if (!inst) return false;
    inst->s[drill_key(fromBottom, "Depth")] = fmt(depth);
    inst->s[drill_key(fromBottom, "Diameter")] = fmt(diameter);
    return true;
}

EXPORT bool EDBPadstackInst_SetBackDrillByDepthValue(void* h, void* depth, void* diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = set_drill_depth(h, fromBottom, "EDBPadstackInst_SetBackDrillByDepthValue");
    if (!inst) return false;
    set_value(inst, drill_key(fromBottom, "Depth"), depth);
    set_value(inst, drill_key(fromBottom, "Diameter"), diameter);
    return true;
}

EXPORT bool EDBPadstackInst_GetBackDrillByDepth(void* h, double* depth, double* diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = drilled(h, fromBottom, BD_Depth, "EDBPadstackInst_GetBackDrillByDepth");
    if (depth) *depth = inst ? value_num(inst, drill_key(fromBottom, "Depth")) : 0;
    if (diameter) *diameter = inst ? value_num(inst, drill_key(fromBottom, "Diameter")) : 0;
    return inst != nullptr;
}

EXPORT bool EDBPadstackInst_GetBackDrillByDepthValue(void* h, void** depth, void** diameter, int32_t fromBottom)
{
    LOCK;
    Obj* inst = drilled(h, fromBottom, BD_Depth, "EDBPadstackInst_GetBackDrillByDepthValue");
    if (!inst) return false;
    if (depth) *depth = get_value(inst, drill_key(fromBottom, "Depth"));
    if (diameter) *diameter = get_value(inst, drill_key(fromBottom, "Diameter"));
    return true;
}

// ---------------------------------------------------------------- terminals and pin groups

EXPORT void* EDBPadstackInst_GetPadstackInstanceTerminal(void* h)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetPadstackInstanceTerminal");
    for (Obj* t : kids(layout_of(inst), "Terminal"))
        if (t->ref("PadstackInstance") == inst) return t;
    return nullptr;
}

static bool holds_pin(Obj* group, Obj* inst)
{
    auto it = group->v.find("PinIds");
    return it != group->v.end() && std::find(it->second.begin(), it->second.end(), (double)inst->id) != it->second.end();
}

EXPORT bool EDBPadstackInst_IsInPinGroup(void* h, void* hGroup)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_IsInPinGroup");
    Obj* group = inst ? need(hGroup, "EDBPadstackInst_IsInPinGroup", "PinGroup") : nullptr;
    return group && holds_pin(group, inst);
}

EXPORT bool EDBPadstackInst_GetPinGroups(void* h, LongVecCb cb)
{
    LOCK;
    Obj* inst = inst_of(h, "EDBPadstackInst_GetPinGroups");
    std::vector<Obj*> groups;
    for (Obj* g : kids(layout_of(inst), "PinGroup"))
        if (holds_pin(g, inst)) groups.push_back(g);
    ret_objs(cb, groups);
    return inst != nullptr;
}

// ---------------------------------------------------------------- primitives to pins or vias

// Layout.ConvertPrimitivestoVias: each rectangle or polygon primitive (see primitives.cpp for how they keep
// their geometry) becomes a padstack instance at its centre, on its net, from and to its layer, and the
// primitive is deleted. The instance's definition has one regular pad on that layer with the primitive's
// shape: a rectangle gives a Rectangle pad (an Oval one with its corner radius when rounded) and the
// instance takes the rectangle's rotation; a polygon that is a circle gives a Circle pad, any other polygon
// a Polygon pad (its outline moved to be centred on the instance). Definitions are named after their pad
// ("Circle_<d>", "Rectangle_<w>x<h>", "Oval_<w>x<h>x<r>", "Polygon_<n>") and shared by the conversions that
// give the same pad. Pins are layout pins, named "Pin_<n>"; vias are named "Via_<n>". Anything in the list
// that is no live rectangle or polygon of this layout records an error and nothing is converted.
enum { PrimRectangle = 0, PrimPolygon = 2 };

struct PadShape {
    int32_t geom = PG_NoGeometry;
    std::vector<double> params;
    Shape outline;                     // the Polygon pad's outline, centred on (0, 0)
    double cx = 0, cy = 0, rot = 0;   // where the instance goes
};

static bool is_circle(const Shape& s, double llx, double lly, double urx, double ury)
{
    double w = urx - llx, h = ury - lly;
    double area = shape_area(s);
    return s.holes.empty() && w > 0 && std::fabs(w - h) <= 1e-9 * w && std::fabs(area - M_PI * w * w / 4) <= 1e-9 * area;
}

static bool pad_shape_of(Obj* p, PadShape& pad)
{
    if (p->type == PrimRectangle) {
        double v[6];
        const char* keys[6] = {"V:P1", "V:P2", "V:P3", "V:P4", "V:CornerRadius", "V:Rotation"};
        for (int i = 0; i < 6; ++i) v[i] = value_num(p, keys[i]);
        bool corners = p->num("RectRep", 1) == 2;
        pad.cx = corners ? (v[0] + v[2]) / 2 : v[0];
        pad.cy = corners ? (v[1] + v[3]) / 2 : v[1];
        double w = std::fabs(corners ? v[2] - v[0] : v[2]), h = std::fabs(corners ? v[3] - v[1] : v[3]);
        double r = std::min(std::max(v[4], 0.0), std::min(w, h) / 2);
        if (w <= 0 || h <= 0) return false;
        pad.geom = r > 0 ? PG_Oval : PG_Rectangle;
        pad.params = r > 0 ? std::vector<double>{w, h, r} : std::vector<double>{w, h};
        pad.rot = v[5];
        return true;
    }
    Obj* poly = p->type == PrimPolygon ? p->ref("Poly") : nullptr;
    Shape s = poly_shape(poly);
    double llx, lly, urx, ury;
    if (!poly || !shape_bbox(s, llx, lly, urx, ury) || shape_area(s) <= 0) return false;
    pad.cx = (llx + urx) / 2;
    pad.cy = (lly + ury) / 2;
    if (is_circle(s, llx, lly, urx, ury)) {
        pad.geom = PG_Circle;
        pad.params = {urx - llx};
        return true;
    }
    Xform2 t;
    t.dx = -pad.cx;
    t.dy = -pad.cy;
    shape_transform(s, t);
    pad.geom = PG_Polygon;
    pad.outline = s;
    return true;
}

// The definition for that pad on that layer: the one of its name (its pad added on the layer when it has
// none there), else a new one. The sizes go on a 1 nm grid, so that equal pads whose sizes come from
// subtractions with different rounding noise share a definition named from the plain sizes.
static Obj* def_for(Obj* db, PadShape pad, const std::string& layer)
{
    for (double& x : pad.params) x = std::round(x * 1e9) / 1e9;
    std::string name;
    if (pad.geom == PG_Polygon) {
        for (int n = 1; name.empty() || find_kid(db, "PadstackDef", name); ++n) name = "Polygon_" + std::to_string(n);
    } else {
        name = pad.geom == PG_Circle ? "Circle_" : pad.geom == PG_Oval ? "Oval_" : "Rectangle_";
        for (size_t i = 0; i < pad.params.size(); ++i) name += (i ? "x" : "") + fmt(pad.params[i]);
    }
    Obj* def = find_kid(db, "PadstackDef", name);
    if (!def) {
        def = make("PadstackDef", db);
        def->s["Name"] = name;
    }
    Obj* data = def_data(def);
    Obj* padLayer = find_kid(data, "PadLayer", layer);
    if (padLayer && find_pad(padLayer, PT_Regular)) return def;
    if (!padLayer) {
        padLayer = make("PadLayer", data);
        padLayer->s["Name"] = layer;
    }
    Obj* p = new_pad(padLayer, PT_Regular, pad.geom);
    for (size_t i = 0; i < pad.params.size(); ++i) p->s["P" + std::to_string(i)] = fmt(pad.params[i]);
    p->d["Count"] = (double)pad.params.size();
    if (pad.geom == PG_Polygon) poly_make(pad.outline, p);
    for (const char* key : {"OffsetX", "OffsetY", "Rotation"}) p->s[key] = "0";
    return def;
}

EXPORT int32_t EDBLayout_ConvertPrimitivestoPins(void* hLayout, void** prims, int32_t count, int32_t pins)
{
    LOCK;
    const char* fn = "EDBLayout_ConvertPrimitivestoPins";
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return false;
    std::vector<std::pair<Obj*, PadShape>> todo;
    for (int32_t i = 0; i < count; ++i) {
        Obj* p = live(prims ? prims[i] : nullptr);
        PadShape pad;
        bool twice = std::any_of(todo.begin(), todo.end(), [p](const std::pair<Obj*, PadShape>& x) { return x.first == p; });
        if (!p || p->kind != "Primitive" || p->owner != layout || twice || !pad_shape_of(p, pad)) {
            error(std::string(fn) + ": item " + std::to_string(i) + " is no rectangle or polygon of the layout");
            return false;
        }
        todo.push_back({p, pad});
    }
    Obj* db = ancestor(layout, "Database");
    std::string prefix = pins ? "Pin_" : "Via_";
    int n = 1;
    for (auto& [p, pad] : todo) {
        std::string layer = p->str("Layer");
        Obj* inst = make("PadstackInstance", layout);
        inst->d["ObjType"] = OT_PadstackInstance;
        inst->r["Def"] = def_for(db, pad, layer);
        inst->r["Net"] = p->ref("Net");
        inst->s["FromLayer"] = inst->s["ToLayer"] = layer;
        inst->s["X"] = fmt(pad.cx);
        inst->s["Y"] = fmt(pad.cy);
        inst->s["Rotation"] = fmt(pad.rot);
        inst->d["IsLayoutPin"] = pins != 0;
        while (find_kid(layout, "PadstackInstance", prefix + std::to_string(n))) ++n;
        inst->s["Name"] = prefix + std::to_string(n);
        kill(p);
    }
    return true;
}
