// Stand-in for the native engine library EDBCWrapper (see README.md): cell instances
// (Cell/Hierarchy/CellInstance.cs), via groups (Cell/Hierarchy/ViaGroup.cs), 3D structures
// (Cell/Hierarchy/Structure3D.cs), MCAD models (McadModel.cs), layout components (EDBModel.cs) and voltage
// regulators (Cell/VoltageRegulator.cs; the power-module entry points, called nowhere, are left out).
//
// Cell instance: a "CellInstance" child of the owning layout, d["ObjType"] = LayoutObjType.CellInstance,
// s["Name"] unique among the layout's cell instances, and:
// - r["ReferenceLayout"] = the Layout it places (another layout of the same database that does not place the
//   owning one, directly or through its own cell instances); an instance of a component definition keeps
//   r["Def"] (the ComponentDef) and places the layout of the definition's footprint cell, if it has one;
// - the 2D placement where hierarchy.cpp keeps it for every hierarchy object: the Value texts s["Scale"] (1
//   when unset), s["Rotation"] (radians), s["XOffset"], s["YOffset"], d["Mirror"], s["PlacementLayer"];
// - d["Is3DPlacement"] and the 3D transformation as Value texts s["3D.AnchorX"] .. s["3D.AnchorZ"] (the local
//   origin), s["3D.AxisFromX"] .. s["3D.AxisToZ"] (the rotation axis, (0,0,0) to (0,0,1) when unset),
//   s["3D.Angle"] (radians) and s["3D.OffsetX"] .. s["3D.OffsetZ"] (the location): a point p of the placed
//   layout goes to offset + R(axis, angle) (p - anchor);
// - its layer mapping as its one "LayerMap" child (layers.cpp's form: d["Direction"], v["From"], v["To"]);
// - r["ComponentModel"]: a model of its definition, set by name;
// - its terminal instances are the owning layout's "TerminalInstance" objects whose r["CellInstance"] is it.
// MCAD model: a "McadModel" child of the cell instance it is placed as (named after the model file, no
// reference layout), type 0 Stride, 1 HFSS, 2 3D component; s["File"], s["Design"], d["OriginX"..Z],
// v["AxisFrom"], v["AxisTo"], d["Angle"], d["Scale"]; its parts, one per non-empty line of the model file, are
// "McadPart" children with s["Name"], s["Material"], d["Visible"], d["Modeled"]. ApplyChanges puts the origin
// and rotation into the cell instance's 3D transformation (3D placement on) and the scale into its s["Scale"].
// Layout component (EDBModel): an "EdbModel" child of its cell instance with s["Path"]; the database read
// from that folder is its child, and the cell instance places the layout of its first circuit cell.
// Via group: a "ViaGroup" layout object of LayoutObjType Group, named "ViaGroup_<n>", d["Persistent"],
// s["Layer"]; its vias are its members (r["Group"] on each primitive, as hierarchy.cpp keeps membership).
// 3D structure: a "Structure3D" layout object of LayoutObjType Group, s["Material"], s["Thickness"] (a Value's
// text), d["MeshClosure"] (Structure3D.TClosure).
// Voltage regulator: a "VoltageRegulator" layout object of LayoutObjType VoltageRegulator, s["Name"],
// d["Active"], d["Voltage"], d["LoadRegulationCurrent"], d["LoadRegulationPercent"], and its remote-sense
// pins r["PosRemoteSensePin"], r["NegRemoteSensePin"] (padstack instances of its layout).
#include "geometry.h"

#include <algorithm>
#include <filesystem>
#include <fstream>
#include <functional>

namespace fs = std::filesystem;

extern "C" void* EDBPrimitive_GetFastPolygon(void* h); // primitives.cpp

enum { OT_TerminalInstance = 3, OT_CellInstance = 4, OT_Group = 8, OT_VoltageRegulator = 13 };
enum McadKind { MK_Stride = 0, MK_Hfss = 1, MK_3DComp = 2 };

static int32_t obj_type(const Obj* o) { return o && o->d.count("ObjType") ? (int32_t)o->num("ObjType") : -1; }

static Obj* find_named(Obj* layout, int32_t objType, const std::string& kind, const std::string& name)
{
    for (Obj* o : kids(layout, ""))
        if (obj_type(o) == objType && (kind.empty() || o->kind == kind) && o->name() == name) return o;
    return nullptr;
}

// A named layout object; the name must be non-empty and free among the layout's objects of that LayoutObjType.
static Obj* create_obj(Obj* layout, const char* fn, const char* kind, const std::string& name, int32_t objType)
{
    if (!layout) return nullptr;
    if (name.empty() || find_named(layout, objType, "", name)) { error(std::string(fn) + ": the name " + name + " is empty or taken"); return nullptr; }
    Obj* o = make(kind, layout);
    o->s["Name"] = name;
    o->d["ObjType"] = objType;
    return o;
}

// base, else base_1, base_2 ... : the first name no object of that LayoutObjType in the layout has.
static std::string free_name(Obj* layout, int32_t objType, const std::string& base)
{
    std::string name = base;
    for (int n = 1; find_named(layout, objType, "", name); ++n) name = base + "_" + std::to_string(n);
    return name;
}

static Obj* iterator_over(const std::vector<Obj*>& items)
{
    Obj* it = make("Iterator", nullptr);
    it->items = items;
    return it;
}

// ---------------------------------------------------------------- cell instances

static Obj* need_ci(void* h, const char* fn) { return need(h, fn, "CellInstance"); }

// True when layout is target or places it through its cell instances.
static bool places(Obj* layout, Obj* target, int depth = 0)
{
    if (layout == target) return true;
    if (!layout || depth > 64) return false;
    for (Obj* ci : kids(layout, "CellInstance"))
        if (places(ci->ref("ReferenceLayout"), target, depth + 1)) return true;
    return false;
}

// A layout that an instance in owner may place: of the same database, and not placing owner.
static bool placeable(Obj* owner, Obj* ref, const char* fn)
{
    if (ancestor(ref, "Database") != ancestor(owner, "Database")) { error(std::string(fn) + ": the reference layout is in another database"); return false; }
    if (places(ref, owner)) { error(std::string(fn) + ": the reference layout places the owning layout (a cycle)"); return false; }
    return true;
}

static Obj* new_cell_inst(Obj* layout, const char* fn, const std::string& name, Obj* ref)
{
    Obj* ci = create_obj(layout, fn, "CellInstance", name, OT_CellInstance);
    if (!ci) return nullptr;
    ci->r["ReferenceLayout"] = ref;
    make("LayerMap", ci)->d["Direction"] = 0;
    return ci;
}

EXPORT void* EDBCellInst_Create(void* hLayout, const char* name, void* hRef)
{
    LOCK;
    const char* fn = "EDBCellInst_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* ref = layout ? need(hRef, fn, "Layout") : nullptr;
    if (!ref || !placeable(layout, ref, fn)) return nullptr;
    return new_cell_inst(layout, fn, cstr(name), ref);
}

EXPORT void* EDBCellInst_CreateWithComponent(void* hLayout, const char* name, void* hDef)
{
    LOCK;
    const char* fn = "EDBCellInst_CreateWithComponent";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* def = layout ? need(hDef, fn, "ComponentDef") : nullptr;
    if (!def) return nullptr;
    if (def->owner != ancestor(layout, "Database")) { error(std::string(fn) + ": the component definition is in another database"); return nullptr; }
    Obj* ref = layout_of_cell(def->ref("Footprint"));
    if (ref && !placeable(layout, ref, fn)) return nullptr;
    Obj* ci = new_cell_inst(layout, fn, cstr(name), ref);
    if (ci) ci->r["Def"] = def;
    return ci;
}

EXPORT void* EDBCellInst_FindByName(void* hLayout, const char* name) { LOCK; return find_named(need(hLayout, "EDBCellInst_FindByName", "Layout"), OT_CellInstance, "CellInstance", cstr(name)); }

GET_REF(EDBCellInst_GetReferenceLayout, "CellInstance", "ReferenceLayout")

EXPORT bool EDBCellInst_SetReferenceLayout(void* h, void* hRef)
{
    LOCK;
    const char* fn = "EDBCellInst_SetReferenceLayout";
    Obj* ci = need_ci(h, fn);
    Obj* ref = ci ? need(hRef, fn, "Layout") : nullptr;
    if (!ref || !placeable(ci->owner, ref, fn)) return false;
    ci->r["ReferenceLayout"] = ref;
    return true;
}

static Obj* layer_map_of(Obj* ci)
{
    for (Obj* m : kids(ci, "LayerMap")) return m;
    Obj* m = make("LayerMap", ci);
    m->d["Direction"] = 0;
    return m;
}

// The instance's own map (C# does not delete it: it has an owner).
EXPORT void* EDBCellInst_GetLayerMapping(void* h) { LOCK; Obj* ci = need_ci(h, "EDBCellInst_GetLayerMapping"); return ci ? layer_map_of(ci) : nullptr; }

// The instance's map becomes a copy of the one given; a null map (what C# sends for anything but a LayerMap)
// clears it.
EXPORT bool EDBCellInst_SetLayerMapping(void* h, void* hMap)
{
    LOCK;
    const char* fn = "EDBCellInst_SetLayerMapping";
    Obj* ci = need_ci(h, fn);
    Obj* src = ci && hMap ? need(hMap, fn, "LayerMap") : nullptr;
    if (!ci || (hMap && !src)) return false;
    Obj* mine = layer_map_of(ci);
    if (src == mine) return true;
    mine->v.clear();
    if (src) {
        mine->d = src->d;
        mine->v = src->v;
    }
    return true;
}

EXPORT void* EDBCellInst_BeginTermInst(void* h)
{
    LOCK;
    Obj* ci = need_ci(h, "EDBCellInst_BeginTermInst");
    if (!ci) return nullptr;
    std::vector<Obj*> terms;
    for (Obj* t : kids(ci->owner, ""))
        if (obj_type(t) == OT_TerminalInstance && t->ref("CellInstance") == ci) terms.push_back(t);
    return iterator_over(terms);
}

// A model of the instance's component definition, by its name.
EXPORT bool EDBCellInst_SetComponentModel(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBCellInst_SetComponentModel";
    Obj* ci = need_ci(h, fn);
    if (!ci) return false;
    Obj* def = ci->ref("Def");
    if (!def) { error(std::string(fn) + ": the cell instance " + ci->name() + " places no component definition"); return false; }
    Obj* model = find_kid(def, "ComponentModel", cstr(name));
    if (!model) { error(std::string(fn) + ": the definition " + def->name() + " has no component model " + cstr(name)); return false; }
    ci->r["ComponentModel"] = model;
    return true;
}

// Null when none is set or the model has left the definition since.
EXPORT void* EDBCellInst_GetComponentModel(void* h)
{
    LOCK;
    Obj* ci = need_ci(h, "EDBCellInst_GetComponentModel");
    Obj* model = ci ? ci->ref("ComponentModel") : nullptr;
    return model && model->owner == ci->ref("Def") ? model : nullptr;
}

SET_NUM(EDBCellInst_SetIs3DPlacement, bool, int32_t, "CellInstance", "Is3DPlacement")
GET_NUM(EDBCellInst_Is3DPlacement, bool, "CellInstance", "Is3DPlacement")

static const char* k3D[13] = {"3D.AnchorX", "3D.AnchorY", "3D.AnchorZ", "3D.AxisFromX", "3D.AxisFromY", "3D.AxisFromZ",
                              "3D.AxisToX", "3D.AxisToY", "3D.AxisToZ", "3D.Angle", "3D.OffsetX", "3D.OffsetY", "3D.OffsetZ"};
static const char* dflt3D(int i) { return i == 8 ? "1" : "0"; }

EXPORT bool EDBCellInst_Get3DTransform(void* h, double* ax, double* ay, double* az, double* fx, double* fy, double* fz,
                                       double* tx, double* ty, double* tz, double* angle, double* ox, double* oy, double* oz)
{
    LOCK;
    Obj* ci = need_ci(h, "EDBCellInst_Get3DTransform");
    double* outs[13] = {ax, ay, az, fx, fy, fz, tx, ty, tz, angle, ox, oy, oz};
    for (int i = 0; i < 13; ++i) {
        std::string text = ci ? ci->str(k3D[i]) : "";
        if (outs[i]) *outs[i] = ci ? eval_or_zero(text.empty() ? dflt3D(i) : text, variable_server(ci)) : 0;
    }
    return ci != nullptr;
}

// The rotation axis must have a length.
EXPORT bool EDBCellInst_Set3DTransformValue(void* h, void* ax, void* ay, void* az, void* fx, void* fy, void* fz,
                                            void* tx, void* ty, void* tz, void* angle, void* ox, void* oy, void* oz)
{
    LOCK;
    const char* fn = "EDBCellInst_Set3DTransformValue";
    Obj* ci = need_ci(h, fn);
    if (!ci) return false;
    void* vals[13] = {ax, ay, az, fx, fy, fz, tx, ty, tz, angle, ox, oy, oz};
    for (void* v : vals)
        if (!need(v, fn, "Value")) return false;
    double len = 0;
    for (int i = 0; i < 3; ++i) {
        double d = eval_or_zero(value_text(vals[6 + i]), value_server(vals[6 + i])) - eval_or_zero(value_text(vals[3 + i]), value_server(vals[3 + i]));
        len += d * d;
    }
    if (len == 0) { error(std::string(fn) + ": the rotation axis starts and ends at the same point"); return false; }
    for (int i = 0; i < 13; ++i) set_value(ci, k3D[i], vals[i]);
    return true;
}

EXPORT bool EDBCellInst_Get3DTransformValue(void* h, void** ax, void** ay, void** az, void** fx, void** fy, void** fz,
                                            void** tx, void** ty, void** tz, void** angle, void** ox, void** oy, void** oz)
{
    LOCK;
    Obj* ci = need_ci(h, "EDBCellInst_Get3DTransformValue");
    void** outs[13] = {ax, ay, az, fx, fy, fz, tx, ty, tz, angle, ox, oy, oz};
    for (int i = 0; i < 13; ++i)
        if (outs[i]) *outs[i] = ci ? get_value(ci, k3D[i], dflt3D(i)) : nullptr;
    return ci != nullptr;
}

// ---------------------------------------------------------------- layout components

// Reads the database saved in the folder and places its first circuit cell as a cell instance named after it.
EXPORT void* EDBEdbModel_CreateLayoutComponent(void* hLayout, const char* path)
{
    LOCK;
    const char* fn = "EDBEdbModel_CreateLayoutComponent";
    Obj* layout = need(hLayout, fn, "Layout");
    Obj* db = layout ? load_database(cstr(path)) : nullptr;
    if (!db) return nullptr;
    std::vector<Obj*> cells = kids(db, "Cell", 0);
    if (cells.empty()) { error(std::string(fn) + ": the database in " + cstr(path) + " has no circuit cell"); kill(db); return nullptr; }
    Obj* ci = new_cell_inst(layout, fn, free_name(layout, OT_CellInstance, cells[0]->name()), layout_of_cell(cells[0]));
    Obj* model = make("EdbModel", ci);
    model->s["Path"] = cstr(path);
    db->owner = model;
    model->children.push_back(db);
    return model;
}

EXPORT void* EDBEdbModel_GetCellInstance(void* h) { LOCK; Obj* m = need(h, "EDBEdbModel_GetCellInstance", "EdbModel"); return m ? m->owner : nullptr; }

// ---------------------------------------------------------------- MCAD models

static Obj* need_mcad(void* h, const char* fn) { return need(h, fn, "McadModel"); }

static Obj* mcad_of(Obj* o)
{
    for (Obj* m : kids(o, "McadModel")) return m;
    return nullptr;
}

static std::string trim(const std::string& s)
{
    size_t a = s.find_first_not_of(" \t\r\n"), b = s.find_last_not_of(" \t\r\n");
    return a == std::string::npos ? "" : s.substr(a, b - a + 1);
}

// Reads the model file (one part name per non-empty line) and places the model as a cell instance.
static Obj* mcad_create(void* hLayout, const char* fn, const char* file, const char* design, int32_t kind)
{
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return nullptr;
    std::string path = cstr(file);
    std::ifstream in(path);
    std::error_code ec;
    if (!fs::is_regular_file(path, ec) || !in) { error(std::string(fn) + ": cannot read the model file " + path); return nullptr; }
    if (kind == MK_Hfss && cstr(design).empty()) { error(std::string(fn) + ": no design name is given"); return nullptr; }
    std::vector<std::string> parts;
    for (std::string line; std::getline(in, line);)
        if (!trim(line).empty()) parts.push_back(trim(line));
    std::string stem = fs::path(path).stem().string();
    Obj* ci = new_cell_inst(layout, fn, free_name(layout, OT_CellInstance, stem.empty() ? "McadModel" : stem), nullptr);
    Obj* m = make("McadModel", ci, kind);
    m->s["File"] = path;
    m->s["Design"] = cstr(design);
    m->d["Scale"] = 1;
    m->v["AxisFrom"] = {0, 0, 0};
    m->v["AxisTo"] = {0, 0, 1};
    for (auto& name : parts) {
        Obj* p = make("McadPart", m);
        p->s["Name"] = name;
        p->d["Visible"] = p->d["Modeled"] = 1;
    }
    return m;
}

// The model of that kind that the connectable holds.
static Obj* mcad_from(void* hConn, const char* fn, int32_t kind)
{
    Obj* o = need(hConn, fn);
    Obj* m = o ? mcad_of(o) : nullptr;
    if (o && (!m || m->type != kind)) { error(std::string(fn) + ": the " + o->kind + " holds no such MCAD model"); return nullptr; }
    return m;
}

static bool is_mcad(void* hConn, const char* fn, int32_t kind)
{
    Obj* o = need(hConn, fn);
    Obj* m = o ? mcad_of(o) : nullptr;
    return m && (kind < 0 || m->type == kind);
}

EXPORT void* EDBMcadModel_CreateStride(void* hLayout, const char* file) { LOCK; return mcad_create(hLayout, "EDBMcadModel_CreateStride", file, "", MK_Stride); }
EXPORT void* EDBMcadModel_CreateHfss(void* hLayout, const char* file, const char* design) { LOCK; return mcad_create(hLayout, "EDBMcadModel_CreateHfss", file, design, MK_Hfss); }
EXPORT void* EDBMcadModel_Create3DComp(void* hLayout, const char* file) { LOCK; return mcad_create(hLayout, "EDBMcadModel_Create3DComp", file, "", MK_3DComp); }
EXPORT void* EDBMcadModel_CreateStrideFromConnObj(void* h) { LOCK; return mcad_from(h, "EDBMcadModel_CreateStrideFromConnObj", MK_Stride); }
EXPORT void* EDBMcadModel_CreateHfssFromConnObj(void* h) { LOCK; return mcad_from(h, "EDBMcadModel_CreateHfssFromConnObj", MK_Hfss); }
EXPORT void* EDBMcadModel_Create3DCompFromConnObj(void* h) { LOCK; return mcad_from(h, "EDBMcadModel_Create3DCompFromConnObj", MK_3DComp); }
EXPORT bool EDBMcadModel_IsMcad(void* h) { LOCK; return is_mcad(h, "EDBMcadModel_IsMcad", -1); }
EXPORT bool EDBMcadModel_IsMcadStride(void* h) { LOCK; return is_mcad(h, "EDBMcadModel_IsMcadStride", MK_Stride); }
EXPORT bool EDBMcadModel_IsMcadHfss(void* h) { LOCK; return is_mcad(h, "EDBMcadModel_IsMcadHfss", MK_Hfss); }
EXPORT bool EDBMcadModel_IsMcad3DComp(void* h) { LOCK; return is_mcad(h, "EDBMcadModel_IsMcad3DComp", MK_3DComp); }

EXPORT bool EDBMcadModel_SetOrigin(void* h, double x, double y, double z)
{
    LOCK;
    Obj* m = need_mcad(h, "EDBMcadModel_SetOrigin");
    if (!m) return false;
    m->d["OriginX"] = x;
    m->d["OriginY"] = y;
    m->d["OriginZ"] = z;
    return true;
}

EXPORT bool EDBMcadModel_GetOrigin(void* h, double* x, double* y, double* z)
{
    LOCK;
    QUIET;
    Obj* m = need_mcad(h, "EDBMcadModel_GetOrigin");
    if (!m) return false;
    *x = m->num("OriginX");
    *y = m->num("OriginY");
    *z = m->num("OriginZ");
    return true;
}

// The axis runs from one point to another (x, y, z each).
EXPORT bool EDBMcadModel_SetRotation(void* h, const double* from, const double* to, double angle)
{
    LOCK;
    const char* fn = "EDBMcadModel_SetRotation";
    Obj* m = need_mcad(h, fn);
    if (!m) return false;
    if (!from || !to || (from[0] == to[0] && from[1] == to[1] && from[2] == to[2])) { error(std::string(fn) + ": the rotation axis has no length"); return false; }
    m->v["AxisFrom"] = {from[0], from[1], from[2]};
    m->v["AxisTo"] = {to[0], to[1], to[2]};
    m->d["Angle"] = angle;
    return true;
}

EXPORT bool EDBMcadModel_GetRotation(void* h, double* from, double* to, double* angle)
{
    LOCK;
    Obj* m = need_mcad(h, "EDBMcadModel_GetRotation");
    if (!m) return false;
    for (int i = 0; i < 3; ++i) {
        from[i] = m->v["AxisFrom"][i];
        to[i] = m->v["AxisTo"][i];
    }
    *angle = m->num("Angle");
    return true;
}

EXPORT bool EDBMcadModel_SetScale(void* h, double scale)
{
    LOCK;
    const char* fn = "EDBMcadModel_SetScale";
    Obj* m = need_mcad(h, fn);
    if (!m) return false;
    if (!(scale > 0)) { error(std::string(fn) + ": the scale " + fmt(scale) + " is not positive"); return false; }
    m->d["Scale"] = scale;
    return true;
}

EXPORT double EDBMcadModel_GetScale(void* h) { LOCK; Obj* m = need_mcad(h, "EDBMcadModel_GetScale"); return m ? m->num("Scale", 1) : 0; }
EXPORT void* EDBMcadModel_GetICellInst(void* h) { LOCK; Obj* m = need_mcad(h, "EDBMcadModel_GetICellInst"); return m ? m->owner : nullptr; }

EXPORT bool EDBMcadModel_GetModelName(void* h, StrCb cb)
{
    LOCK;
    QUIET;
    Obj* m = need_mcad(h, "EDBMcadModel_GetModelName");
    if (m) ret_str(cb, fs::path(m->str("File")).stem().string());
    return m != nullptr;
}

EXPORT bool EDBMcadModel_GetDesignName(void* h, StrCb cb) { LOCK; QUIET; Obj* m = need_mcad(h, "EDBMcadModel_GetDesignName"); if (m) ret_str(cb, m->str("Design")); return m != nullptr; }

static std::vector<Obj*> parts_of(Obj* m) { return kids(m, "McadPart"); }
EXPORT int32_t EDBMcadModel_GetPartCount(void* h) { LOCK; return (int32_t)parts_of(need_mcad(h, "EDBMcadModel_GetPartCount")).size(); }

// The part of that index; a bad index records an Error.
static Obj* part(void* h, int32_t id, const char* fn)
{
    Obj* m = need_mcad(h, fn);
    std::vector<Obj*> ps = parts_of(m);
    if (m && (id < 0 || id >= (int32_t)ps.size())) {
        error(std::string(fn) + ": the model has no part " + std::to_string(id));
        return nullptr;
    }
    return m ? ps[id] : nullptr;
}

EXPORT int32_t EDBMcadModel_GetPartName(void* h, int32_t id, StrCb cb)
{
    LOCK;
    QUIET;
    Obj* p = part(h, id, "EDBMcadModel_GetPartName");
    if (p) ret_str(cb, p->name());
    return p != nullptr;
}

// -1 for a name no part has.
EXPORT int32_t EDBMcadModel_GetPartIndex(void* h, const char* name)
{
    LOCK;
    std::vector<Obj*> ps = parts_of(need_mcad(h, "EDBMcadModel_GetPartIndex"));
    for (size_t i = 0; i < ps.size(); ++i)
        if (ps[i]->name() == cstr(name)) return (int32_t)i;
    return -1;
}

EXPORT bool EDBMcadModel_SetMaterial(void* h, int32_t id, const char* material)
{
    LOCK;
    Obj* p = part(h, id, "EDBMcadModel_SetMaterial");
    if (p) p->s["Material"] = cstr(material);
    return p != nullptr;
}

EXPORT bool EDBMcadModel_GetMaterial(void* h, int32_t id, StrCb cb)
{
    LOCK;
    QUIET;
    Obj* p = part(h, id, "EDBMcadModel_GetMaterial");
    if (p) ret_str(cb, p->str("Material"));
    return p != nullptr;
}

EXPORT bool EDBMcadModel_SetVisible(void* h, int32_t id, int32_t visible)
{
    LOCK;
    Obj* p = part(h, id, "EDBMcadModel_SetVisible");
    if (p) p->d["Visible"] = visible != 0;
    return p != nullptr;
}

EXPORT bool EDBMcadModel_GetVisible(void* h, int32_t id) { LOCK; Obj* p = part(h, id, "EDBMcadModel_GetVisible"); return p && p->num("Visible"); }

EXPORT bool EDBMcadModel_SetModeled(void* h, int32_t id, int32_t modeled)
{
    LOCK;
    Obj* p = part(h, id, "EDBMcadModel_SetModeled");
    if (p) p->d["Modeled"] = modeled != 0;
    return p != nullptr;
}

EXPORT bool EDBMcadModel_GetModeled(void* h, int32_t id) { LOCK; Obj* p = part(h, id, "EDBMcadModel_GetModeled"); return p && p->num("Modeled"); }

// The origin and rotation become the cell instance's 3D transformation, the scale its scale.
EXPORT bool EDBMcadModel_ApplyChanges(void* h)
{
    LOCK;
    Obj* m = need_mcad(h, "EDBMcadModel_ApplyChanges");
    Obj* ci = m ? live(m->owner) : nullptr;
    if (!ci) return false;
    const double xs[13] = {0, 0, 0, m->v["AxisFrom"][0], m->v["AxisFrom"][1], m->v["AxisFrom"][2], m->v["AxisTo"][0],
                           m->v["AxisTo"][1], m->v["AxisTo"][2], m->num("Angle"), m->num("OriginX"), m->num("OriginY"), m->num("OriginZ")};
    for (int i = 0; i < 13; ++i) ci->s[k3D[i]] = fmt(xs[i]);
    ci->d["Is3DPlacement"] = 1;
    ci->s["Scale"] = fmt(m->num("Scale", 1));
    return true;
}

// ---------------------------------------------------------------- via groups

// A primitive's outline (empty for one without geometry).
static Shape outline_of(Obj* prim)
{
    Obj* poly = live(EDBPrimitive_GetFastPolygon(prim));
    Shape s = poly_shape(poly);
    kill(poly);
    return s;
}

static std::vector<Obj*> vias_of(Obj* group)
{
    std::vector<Obj*> out;
    for (Obj* o : kids(group->owner, "Primitive"))
        if (o->ref("Group") == group) out.push_back(o);
    return out;
}

// The convex hull of the points, counter-clockwise.
static Ring hull(std::vector<P2> pts)
{
    std::sort(pts.begin(), pts.end(), [](P2 a, P2 b) { return a.x < b.x || (a.x == b.x && a.y < b.y); });
    auto cross = [](P2 o, P2 a, P2 b) { return (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x); };
    std::vector<P2> h(2 * pts.size() + 1);
    size_t k = 0;
    for (size_t i = 0; i < pts.size(); ++i) {
        while (k >= 2 && cross(h[k - 2], h[k - 1], pts[i]) <= 0) --k;
        h[k++] = pts[i];
    }
    for (size_t i = pts.size(), lo = k + 1; i-- > 0;) {
        while (k >= lo && cross(h[k - 2], h[k - 1], pts[i]) <= 0) --k;
        h[k++] = pts[i];
    }
    Ring r;
    for (size_t i = 0; i + 1 < k; ++i) r.add(h[i]);
    return r;
}

static Ring group_outline(Obj* group)
{
    std::vector<P2> pts;
    for (Obj* via : vias_of(group))
        for (P2 p : ring_flatten(outline_of(via).outer)) pts.push_back(p);
    return hull(pts);
}

// The primitives given (rectangles, polygons, paths ... of the layout) are split into clusters: those on one
// layer whose outlines touch or overlap, directly or through others. Each cluster becomes a via group.
EXPORT void EDBViaGroup_Create(void* hLayout, void** prims, int32_t count, int32_t persistent, LongVecCb cb)
{
    LOCK;
    const char* fn = "EDBViaGroup_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    std::vector<Obj*> vias;
    std::vector<Shape> shapes;
    for (int32_t i = 0; layout && i < count; ++i) {
        Obj* p = live(prims ? prims[i] : nullptr);
        if (p && std::find(vias.begin(), vias.end(), p) != vias.end()) continue;
        Shape s = p && p->kind == "Primitive" && p->owner == layout ? outline_of(p) : Shape();
        if (s.outer.pts.empty()) {
            error(std::string(fn) + ": item " + std::to_string(i) + " is no primitive with an outline in the layout");
            ret_objs(cb, {});
            return;
        }
        vias.push_back(p);
        shapes.push_back(s);
    }
    // Union-find over the touching pairs.
    std::vector<size_t> root(vias.size());
    for (size_t i = 0; i < root.size(); ++i) root[i] = i;
    std::function<size_t(size_t)> top = [&](size_t i) { return root[i] == i ? i : root[i] = top(root[i]); };
    for (size_t i = 0; i < vias.size(); ++i)
        for (size_t j = i + 1; j < vias.size(); ++j)
            if (vias[i]->str("Layer") == vias[j]->str("Layer") && shape_distance(shapes[i], shapes[j]) <= 1e-12)
                root[top(j)] = top(i);
    std::vector<Obj*> groups;
    std::map<size_t, Obj*> groupOf;
    for (size_t i = 0; i < vias.size(); ++i) {
        Obj*& g = groupOf[top(i)];
        if (!g) {
            std::string name;
            for (int n = 1; name.empty() || find_named(layout, OT_Group, "", name); ++n) name = "ViaGroup_" + std::to_string(n);
            g = create_obj(layout, fn, "ViaGroup", name, OT_Group);
            g->d["Persistent"] = persistent != 0;
            g->s["Layer"] = vias[i]->str("Layer");
            groups.push_back(g);
        }
        vias[i]->r["Group"] = g;
    }
    ret_objs(cb, groups);
}

EXPORT void* EDBViaGroup_FindByName(void* hLayout, const char* name) { LOCK; return find_named(need(hLayout, "EDBViaGroup_FindByName", "Layout"), OT_Group, "ViaGroup", cstr(name)); }

// The convex hull of its vias' outlines.
EXPORT void* EDBViaGroup_GetOutline(void* h) { LOCK; Obj* g = need(h, "EDBViaGroup_GetOutline", "ViaGroup"); return g ? poly_make(group_outline(g)) : nullptr; }

// The area its vias cover over the area of its outline, in percent.
EXPORT void EDBViaGroup_GetConductorPercentage(void* h, double* percent)
{
    LOCK;
    Obj* g = need(h, "EDBViaGroup_GetConductorPercentage", "ViaGroup");
    if (!g || !percent) return;
    std::vector<Shape> shapes;
    for (Obj* via : vias_of(g)) shapes.push_back(outline_of(via));
    double covered = 0, total = shape_area(Shape{group_outline(g), {}});
    for (const Shape& s : shapes_bool(OpUnite, shapes, {})) covered += shape_area(s);
    *percent = total > 0 ? 100 * covered / total : 0;
}

GET_NUM(EDBViaGroup_IsPersistent, bool, "ViaGroup", "Persistent")

// ---------------------------------------------------------------- 3D structures

static Obj* need_s3d(void* h, const char* fn) { return need(h, fn, "Structure3D"); }

EXPORT void* EDBStructure3D_Create(void* hLayout, const char* name)
{
    LOCK;
    const char* fn = "EDBStructure3D_Create";
    return create_obj(need(hLayout, fn, "Layout"), fn, "Structure3D", cstr(name), OT_Group);
}

EXPORT void* EDBStructure3D_FindByName(void* hLayout, const char* name) { LOCK; return find_named(need(hLayout, "EDBStructure3D_FindByName", "Layout"), OT_Group, "Structure3D", cstr(name)); }

// Evaluated: the value of the variable the material text names (quotes taken off), else the text itself.
EXPORT bool EDBStructure3D_GetMaterial(void* h, int32_t evaluated, StrCb cb)
{
    LOCK;
    Obj* o = need_s3d(h, "EDBStructure3D_GetMaterial");
    std::string mat = o ? o->str("Material") : "";
    Obj* var = nullptr;
    for (Obj* sv = o && evaluated ? variable_server(o) : nullptr; sv && !var;) {
        var = find_kid(sv, "Variable", mat);
        Obj* db = ancestor(sv, "Database");
        Obj* next = db ? variable_server(db) : nullptr;
        sv = next == sv ? nullptr : next;
    }
    if (var) {
        mat = var->str("Value");
        if (mat.size() >= 2 && (mat.front() == '"' || mat.front() == '\'') && mat.back() == mat.front()) mat = mat.substr(1, mat.size() - 2);
    }
    ret_str(cb, mat);
    return o != nullptr;
}

SET_STR(EDBStructure3D_SetMaterial, bool, "Structure3D", "Material")
GET_VAL(EDBStructure3D_GetThicknessValue, "Structure3D", "Thickness")

EXPORT bool EDBStructure3D_SetThicknessValue(void* h, void* val)
{
    LOCK;
    const char* fn = "EDBStructure3D_SetThicknessValue";
    Obj* o = need_s3d(h, fn);
    if (!o || !need(val, fn, "Value")) return false;
    set_value(o, "Thickness", val);
    return true;
}

EXPORT bool EDBStructure3D_GetThickness(void* h, double* thickness)
{
    LOCK;
    Obj* o = need_s3d(h, "EDBStructure3D_GetThickness");
    if (o && thickness) *thickness = value_num(o, "Thickness");
    return o != nullptr;
}

EXPORT bool EDBStructure3D_SetThickness(void* h, double thickness)
{
    LOCK;
    Obj* o = need_s3d(h, "EDBStructure3D_SetThickness");
    if (o) o->s["Thickness"] = fmt(thickness);
    return o != nullptr;
}

GET_NUM(EDBStructure3D_GetMeshClosureProp, int32_t, "Structure3D", "MeshClosure")

// OpenEnded, EndsClosed or FilledClosed.
EXPORT bool EDBStructure3D_SetMeshClosureProp(void* h, int32_t closure)
{
    LOCK;
    const char* fn = "EDBStructure3D_SetMeshClosureProp";
    Obj* o = need_s3d(h, fn);
    if (!o) return false;
    if (closure < 0 || closure > 2) { error(std::string(fn) + ": unknown mesh closure " + std::to_string(closure)); return false; }
    o->d["MeshClosure"] = closure;
    return true;
}

// ---------------------------------------------------------------- voltage regulators

static Obj* need_vr(void* h, const char* fn) { return need(h, fn, "VoltageRegulator"); }

// The load-regulation current is not negative and the percent lies in 0..100.
static bool load_ok(const char* fn, double lrc, double lrp)
{
    if (lrc < 0) { error(std::string(fn) + ": the load-regulation current " + fmt(lrc) + " is negative"); return false; }
    if (lrp < 0 || lrp > 100) { error(std::string(fn) + ": the load-regulation percent " + fmt(lrp) + " is not in 0..100"); return false; }
    return true;
}

EXPORT void* EDBVoltageRegulator_Create(void* hLayout, const char* name, int32_t active, double voltage, double lrc, double lrp)
{
    LOCK;
    const char* fn = "EDBVoltageRegulator_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout || !load_ok(fn, lrc, lrp)) return nullptr;
    Obj* vr = create_obj(layout, fn, "VoltageRegulator", cstr(name), OT_VoltageRegulator);
    if (!vr) return nullptr;
    vr->d["Active"] = active != 0;
    vr->d["Voltage"] = voltage;
    vr->d["LoadRegulationCurrent"] = lrc;
    vr->d["LoadRegulationPercent"] = lrp;
    return vr;
}

GET_STR(EDBVoltageRegulator_GetName, bool, "VoltageRegulator", "Name")

EXPORT int32_t EDBVoltageRegulator_SetName(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBVoltageRegulator_SetName";
    Obj* vr = need_vr(h, fn);
    if (!vr) return false;
    std::string n = cstr(name);
    Obj* other = find_named(vr->owner, OT_VoltageRegulator, "", n);
    if (n.empty() || (other && other != vr)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    vr->s["Name"] = n;
    return true;
}

GET_NUM(EDBVoltageRegulator_IsActive, int32_t, "VoltageRegulator", "Active")
EXPORT int32_t EDBVoltageRegulator_SetIsActive(void* h, int32_t active) { LOCK; Obj* vr = need_vr(h, "EDBVoltageRegulator_SetIsActive"); if (vr) vr->d["Active"] = active != 0; return vr != nullptr; }
GET_NUM(EDBVoltageRegulator_GetVoltage, double, "VoltageRegulator", "Voltage")
SET_NUM(EDBVoltageRegulator_SetVoltage, int32_t, double, "VoltageRegulator", "Voltage")
GET_NUM(EDBVoltageRegulator_GetLoadRegulationCurrent, double, "VoltageRegulator", "LoadRegulationCurrent")
GET_NUM(EDBVoltageRegulator_GetLoadRegulationPercent, double, "VoltageRegulator", "LoadRegulationPercent")

EXPORT int32_t EDBVoltageRegulator_SetLoadRegulationCurrent(void* h, double lrc)
{
    LOCK;
    const char* fn = "EDBVoltageRegulator_SetLoadRegulationCurrent";
    Obj* vr = need_vr(h, fn);
    if (!vr || !load_ok(fn, lrc, vr->num("LoadRegulationPercent"))) return false;
    vr->d["LoadRegulationCurrent"] = lrc;
    return true;
}

EXPORT int32_t EDBVoltageRegulator_SetLoadRegulationPercent(void* h, double lrp)
{
    LOCK;
    const char* fn = "EDBVoltageRegulator_SetLoadRegulationPercent";
    Obj* vr = need_vr(h, fn);
    if (!vr || !load_ok(fn, vr->num("LoadRegulationCurrent"), lrp)) return false;
    vr->d["LoadRegulationPercent"] = lrp;
    return true;
}

// A remote-sense pin is a padstack instance of the regulator's layout.
static int32_t set_pin(void* h, void* hPin, const char* fn, const char* key)
{
    Obj* vr = need_vr(h, fn);
    Obj* pin = vr ? need(hPin, fn, "PadstackInstance") : nullptr;
    if (!pin) return false;
    if (pin->owner != vr->owner) { error(std::string(fn) + ": the padstack instance is in another layout"); return false; }
    vr->r[key] = pin;
    return true;
}

GET_REF(EDBVoltageRegulator_GetPosRemoteSensePin, "VoltageRegulator", "PosRemoteSensePin")
GET_REF(EDBVoltageRegulator_GetNegRemoteSensePin, "VoltageRegulator", "NegRemoteSensePin")
EXPORT int32_t EDBVoltageRegulator_SetPosRemoteSensePin(void* h, void* pin) { LOCK; return set_pin(h, pin, "EDBVoltageRegulator_SetPosRemoteSensePin", "PosRemoteSensePin"); }
EXPORT int32_t EDBVoltageRegulator_SetNegRemoteSensePin(void* h, void* pin) { LOCK; return set_pin(h, pin, "EDBVoltageRegulator_SetNegRemoteSensePin", "NegRemoteSensePin"); }
