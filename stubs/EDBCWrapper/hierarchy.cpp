// Stand-in for the native engine library EDBCWrapper (see README.md): component definitions and their pins
// (Definition/ComponentDef.cs, Definition/ComponentDefPin.cs), components (Cell/Component.cs), the placement of
// hierarchy objects (Cell/HierarchyObj.cs), groups (Cell/Hierarchy/Group.cs), pin groups
// (Cell/Hierarchy/PinGroup.cs) and the group entry points of Cell/Connectable.cs.
//
// Component definition: a "ComponentDef" child of the database with s["Name"], r["Footprint"] (its footprint
// cell or none), its own "VariableServer" child (variables fall back to the database's), its pins as
// "ComponentDefPin" children with s["Name"] in pin order (a pin's number is its place in that order, from
// 1) and its component models as "ComponentModel" children (models.cpp).
// Hierarchy objects are layout objects of LayoutObjType Group (a "Group", a "Component", a "ViaGroup", a
// "Structure3D") or CellInstance ("CellInstance"). Their names are unique among the layout's objects of the
// same LayoutObjType. Placement: value texts s["Scale"] (1 when unset), s["Rotation"] (radians),
// s["XOffset"], s["YOffset"] and d["Mirror"]; the location is the offset; s["PlacementLayer"] the name of a
// layer of the layout's stackup; s["Param:<name>"] a parameter override's value text;
// d["SolveIndependent"]. A component also keeps r["Def"] (its ComponentDef) and `type` = ComponentType.
// Group membership is kept on the member: r["Group"] is the group it is directly in (one at most). A
// group's members are the layout's objects that refer to it, in creation order.
// Pin group: a "PinGroup" child of the layout with s["Name"], its pins as v["PinIds"] (the ids of its padstack
// instances in order, as padstacks.cpp expects). Its terminal is the layout's "Terminal" whose
// r["PinGroup"] is the pin group.
#include "store.h"

#include <algorithm>

enum {
    OT_Primitive = 0, OT_PadstackInstance = 1, OT_Terminal = 2, OT_TerminalInstance = 3, OT_CellInstance = 4,
    OT_Group = 8, OT_PinGroup = 12, OT_VoltageRegulator = 13
};
enum { CT_Other = 0, CT_IO = 5 };

static int32_t obj_type(const Obj* o) { return o && o->d.count("ObjType") ? (int32_t)o->num("ObjType") : -1; }
static Obj* layout_of(Obj* o) { return ancestor(o, "Layout"); }

static bool is_connectable(const Obj* o)
{
    switch (obj_type(o)) {
    case OT_Primitive: case OT_PadstackInstance: case OT_Terminal: case OT_TerminalInstance:
    case OT_CellInstance: case OT_Group: case OT_PinGroup: case OT_VoltageRegulator: return true;
    default: return false;
    }
}

static Obj* iterator_over(const std::vector<Obj*>& items)
{
    Obj* it = make("Iterator", nullptr);
    it->items = items;
    return it;
}

static std::vector<Obj*> objs_of_type(Obj* layout, int32_t objType)
{
    std::vector<Obj*> out;
    for (Obj* c : kids(layout, ""))
        if (obj_type(c) == objType) out.push_back(c);
    return out;
}

// The layout's object of that LayoutObjType (and kind, unless empty) with that name.
static Obj* find_named(Obj* layout, int32_t objType, const std::string& kind, const std::string& name)
{
    for (Obj* o : objs_of_type(layout, objType))
        if ((kind.empty() || o->kind == kind) && o->name() == name) return o;
    return nullptr;
}

// A non-empty name that no other object of o's LayoutObjType in its layout has; otherwise an Error.
static bool name_ok(Obj* layout, int32_t objType, Obj* self, const std::string& n, const char* fn)
{
    Obj* other = find_named(layout, objType, "", n);
    if (n.empty() || (other && other != self)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    return true;
}

static Obj* create_obj(void* hLayout, const char* fn, const char* kind, const char* name, int32_t objType)
{
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout || !name_ok(layout, objType, nullptr, cstr(name), fn)) return nullptr;
    Obj* o = make(kind, layout);
    o->s["Name"] = cstr(name);
    o->d["ObjType"] = objType;
    return o;
}

static Obj* need_objtype(void* h, const char* fn, int32_t objType, int32_t otherType, const char* what)
{
    Obj* o = need(h, fn);
    if (o && obj_type(o) != objType && obj_type(o) != otherType) {
        error(std::string(fn) + ": the object is a " + o->kind + ", not a " + what);
        return nullptr;
    }
    return o;
}

static Obj* need_group(void* h, const char* fn) { return need_objtype(h, fn, OT_Group, OT_Group, "group"); }
static Obj* need_hier(void* h, const char* fn) { return need_objtype(h, fn, OT_Group, OT_CellInstance, "hierarchy object"); }

// ---------------------------------------------------------------- component definitions

static Obj* need_def(void* h, const char* fn) { return need(h, fn, "ComponentDef"); }
static std::vector<Obj*> def_pins(const Obj* def) { return kids(def, "ComponentDefPin"); }

EXPORT void* EDBComponentDef_Create(void* hDb, const char* name, void* hCell)
{
    LOCK;
    const char* fn = "EDBComponentDef_Create";
    Obj* db = need(hDb, fn, "Database");
    Obj* cell = db && hCell ? need(hCell, fn, "Cell") : nullptr;
    if (!db || (hCell && !cell)) return nullptr;
    if (cell && ancestor(cell, "Database") != db) { error(std::string(fn) + ": the footprint cell is in another database"); return nullptr; }
    Obj* def = create_named(db, fn, "ComponentDef", name);
    if (!def) return nullptr;
    def->r["Footprint"] = cell;
    make("VariableServer", def);
    return def;
}

FIND_NAMED(EDBComponentDef_FindByName, "Database", "ComponentDef")

EXPORT bool EDBComponentDef_Delete(void* h)
{
    LOCK;
    Obj* def = live(h);
    if (!def || def->kind != "ComponentDef") return false;
    kill(def);
    return true;
}

GET_STR(EDBComponentDef_GetName, bool, "ComponentDef", "Name")
GET_STR(EDBComponentDef_GetEDBName, bool, "ComponentDef", "Name")

EXPORT bool EDBComponentDef_SetName(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBComponentDef_SetName";
    Obj* def = need_def(h, fn);
    if (!def) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(def->owner, "ComponentDef", n);
    if (n.empty() || (other && other != def)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    def->s["Name"] = n;
    return true;
}

EXPORT void* EDBComponentDef_GetVariableServer(void* h)
{
    LOCK;
    Obj* def = need_def(h, "EDBComponentDef_GetVariableServer");
    return def ? variable_server(def) : nullptr;
}

GET_REF(EDBComponentDef_GetFootprintCell, "ComponentDef", "Footprint")

EXPORT bool EDBComponentDef_SetFootprintCell(void* h, void* hCell)
{
    LOCK;
    const char* fn = "EDBComponentDef_SetFootprintCell";
    Obj* def = need_def(h, fn);
    Obj* cell = def ? need(hCell, fn, "Cell") : nullptr;
    if (!cell) return false;
    if (ancestor(cell, "Database") != def->owner) { error(std::string(fn) + ": the footprint cell is in another database"); return false; }
    def->r["Footprint"] = cell;
    return true;
}

EXPORT void* EDBComponentDef_BeginComponentDefPins(void* h)
{
    LOCK;
    QUIET;
    Obj* def = need_def(h, "EDBComponentDef_BeginComponentDefPins");
    return def ? iterator_over(def_pins(def)) : nullptr;
}

// The iterator's current pin (pins deleted since it began are skipped), or null at the end.
EXPORT void* EDBComponentDef_GetComponentDefPinFromIterator(void* itr)
{
    LOCK;
    Obj* it = live(itr);
    while (it && it->pos < it->items.size() && !live(it->items[it->pos])) ++it->pos;
    return it && it->pos < it->items.size() ? it->items[it->pos] : nullptr;
}

EXPORT void* EDBComponentDef_MoveNextComponentDefPins(void* itr)
{
    LOCK;
    Obj* it = live(itr);
    if (it) ++it->pos;
    return it;
}

EXPORT void EDBComponentDef_DeleteComponentDefPinsIterator(void* itr) { LOCK; Obj* it = live(itr); if (it && it->kind == "Iterator") kill(it); }

// The pins given are every pin of the definition once, in their new order.
EXPORT bool EDBComponentDef_ReorderPins(void* h, void** pins, int32_t count)
{
    LOCK;
    const char* fn = "EDBComponentDef_ReorderPins";
    Obj* def = need_def(h, fn);
    if (!def) return false;
    std::vector<Obj*> order;
    for (int32_t i = 0; pins && i < count; ++i) {
        Obj* pin = live(pins[i]);
        if (!pin || pin->owner != def || std::find(order.begin(), order.end(), pin) != order.end()) {
            error(std::string(fn) + ": item " + std::to_string(i) + " is no pin of the definition or is given twice");
            return false;
        }
        order.push_back(pin);
    }
    if (order.size() != def_pins(def).size()) { error(std::string(fn) + ": the new order does not hold every pin of the definition"); return false; }
    // The pins take the places the definition's pins had among its children, in the new order.
    size_t k = 0;
    for (Obj*& c : def->children)
        if (!c->dead && c->kind == "ComponentDefPin") c = order[k++];
    return true;
}

EXPORT bool EDBComponentDef_RemovePin(void* h)
{
    LOCK;
    Obj* pin = need(h, "EDBComponentDef_RemovePin", "ComponentDefPin");
    kill(pin);
    return pin != nullptr;
}

PRODUCT_PROPS(EDBComponentDef, "ComponentDef")

EXPORT void EDBComponentDef_Cleanup(void* h) {}
IS_SAME(EDBComponentDef_IsSameAs, bool)

// ---------------------------------------------------------------- component definition pins

EXPORT void* EDBComponentDefPin_Create(void* hDef, const char* name)
{
    LOCK;
    const char* fn = "EDBComponentDefPin_Create";
    return need_def(hDef, fn) ? create_named(hDef, fn, "ComponentDefPin", name) : nullptr;
}

EXPORT void* EDBComponentDefPin_FindByName(void* hDef, const char* name)
{
    LOCK;
    return find_kid(need_def(hDef, "EDBComponentDefPin_FindByName"), "ComponentDefPin", cstr(name));
}

GET_STR(EDBComponentDefPin_GetName, bool, "ComponentDefPin", "Name")

EXPORT bool EDBComponentDefPin_SetName(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBComponentDefPin_SetName";
    Obj* pin = need(h, fn, "ComponentDefPin");
    if (!pin) return false;
    std::string n = cstr(name);
    Obj* other = find_kid(pin->owner, "ComponentDefPin", n);
    if (n.empty() || (other && other != pin)) { error(std::string(fn) + ": the name " + n + " is empty or taken"); return false; }
    pin->s["Name"] = n;
    return true;
}

EXPORT void* EDBComponentDefPin_GetComponentDef(void* h) { LOCK; Obj* pin = need(h, "EDBComponentDefPin_GetComponentDef", "ComponentDefPin"); return pin ? pin->owner : nullptr; }

EXPORT int32_t EDBComponentDefPin_GetNumber(void* h)
{
    LOCK;
    Obj* pin = need(h, "EDBComponentDefPin_GetNumber", "ComponentDefPin");
    if (!pin) return 0;
    std::vector<Obj*> pins = def_pins(pin->owner);
    return (int32_t)(std::find(pins.begin(), pins.end(), pin) - pins.begin()) + 1;
}

EXPORT void EDBComponentDefPin_Cleanup(void* h) {}
IS_SAME(EDBComponentDefPin_IsSameAs, bool)

// ---------------------------------------------------------------- groups and membership

static std::vector<Obj*> members(Obj* group)
{
    std::vector<Obj*> out;
    for (Obj* o : kids(layout_of(group), ""))
        if (o->ref("Group") == group) out.push_back(o);
    return out;
}

// True when o is outer or lies in it, directly or through groups inside it.
static bool within(Obj* o, Obj* outer)
{
    for (Obj* p = o; p; p = p->ref("Group"))
        if (p == outer) return true;
    return false;
}

// Puts a connectable of the group's layout into the group (out of any other one).
static bool join(Obj* group, void* hMember, const char* fn)
{
    Obj* m = group ? need(hMember, fn) : nullptr;
    if (!m) return false;
    if (!is_connectable(m) || layout_of(m) != layout_of(group)) { error(std::string(fn) + ": the " + m->kind + " is no connectable of the group's layout"); return false; }
    if (within(group, m)) { error(std::string(fn) + ": the group " + group->name() + " would be inside itself"); return false; }
    m->r["Group"] = group;
    return true;
}

// Takes the group's members out of it and deletes it; with recursive, the groups among them too.
static void ungroup(Obj* group, bool recursive)
{
    for (Obj* m : members(group)) {
        m->r.erase("Group");
        if (recursive && obj_type(m) == OT_Group) ungroup(m, true);
    }
    kill(group);
}

EXPORT void* EDBGroup_Create(void* layout, const char* name) { LOCK; return create_obj(layout, "EDBGroup_Create", "Group", name, OT_Group); }

// Any group of the layout: a plain group, a component, a via group or a 3D structure.
EXPORT void* EDBGroup_FindByName(void* layout, const char* name) { LOCK; return find_named(need(layout, "EDBGroup_FindByName", "Layout"), OT_Group, "", cstr(name)); }

EXPORT bool EDBGroup_AddMember(void* h, void* member) { LOCK; return join(need_group(h, "EDBGroup_AddMember"), member, "EDBGroup_AddMember"); }

// False when the object is not directly in the group.
EXPORT bool EDBGroup_RemoveMember(void* h, void* member)
{
    LOCK;
    const char* fn = "EDBGroup_RemoveMember";
    Obj* group = need_group(h, fn);
    Obj* m = group ? need(member, fn) : nullptr;
    if (!m || m->ref("Group") != group) return false;
    m->r.erase("Group");
    return true;
}

EXPORT bool EDBGroup_Ungroup(void* h, int32_t recursive)
{
    LOCK;
    Obj* group = need_group(h, "EDBGroup_Ungroup");
    if (group) ungroup(group, recursive != 0);
    return group != nullptr;
}

EXPORT void* EDBGroup_BeginMember(void* h) { LOCK; Obj* group = need_group(h, "EDBGroup_BeginMember"); return group ? iterator_over(members(group)) : nullptr; }

// What kind of group a handle is; a null handle (Connectable.GetGroup of an ungrouped object) is none.
static bool group_kind(void* h, const char* fn, const char* kind)
{
    if (!h) return false;
    Obj* o = need(h, fn);
    return o && o->kind == kind;
}

EXPORT bool EDBGroup_IsComponent(void* h) { LOCK; return group_kind(h, "EDBGroup_IsComponent", "Component"); }
EXPORT bool EDBGroup_IsViaGroup(void* h) { LOCK; return group_kind(h, "EDBGroup_IsViaGroup", "ViaGroup"); }
EXPORT bool EDBGroup_IsStructure3D(void* h) { LOCK; return group_kind(h, "EDBGroup_IsStructure3D", "Structure3D"); }

GET_REF(EDBConnObj_GetGroup, "", "Group")

// The nearest component the object lies in, through the groups it is in.
EXPORT void* EDBConnObj_GetComponent(void* h)
{
    LOCK;
    Obj* o = need(h, "EDBConnObj_GetComponent");
    for (Obj* g = o ? o->ref("Group") : nullptr; g; g = g->ref("Group"))
        if (g->kind == "Component") return g;
    return nullptr;
}

// A null group takes the object out of its group.
EXPORT bool EDBConnObj_SetGroup(void* h, void* hGroup)
{
    LOCK;
    const char* fn = "EDBConnObj_SetGroup";
    if (!hGroup) {
        Obj* o = need(h, fn);
        if (o) o->r.erase("Group");
        return o != nullptr;
    }
    return join(need_group(hGroup, fn), h, fn);
}

// ---------------------------------------------------------------- components

EXPORT void* EDBComponent_Create(void* hLayout, const char* name, const char* defName)
{
    LOCK;
    const char* fn = "EDBComponent_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return nullptr;
    Obj* def = find_kid(ancestor(layout, "Database"), "ComponentDef", cstr(defName));
    if (!def) { error(std::string(fn) + ": the database has no component definition " + cstr(defName)); return nullptr; }
    Obj* comp = create_obj(layout, fn, "Component", name, OT_Group);
    if (comp) comp->r["Def"] = def;
    return comp;
}

EXPORT void* EDBComponent_FindByName(void* layout, const char* name) { LOCK; return find_named(need(layout, "EDBComponent_FindByName", "Layout"), OT_Group, "Component", cstr(name)); }

EXPORT void EDBComponent_FindByDef(void* hLayout, const char* defName, LongVecCb cb)
{
    LOCK;
    std::vector<Obj*> found;
    for (Obj* c : kids(need(hLayout, "EDBComponent_FindByDef", "Layout"), "Component"))
        if (Obj* def = c->ref("Def"); def && def->name() == cstr(defName)) found.push_back(c);
    ret_objs(cb, found);
}

// The padstack instances that are members of the component and layout pins.
EXPORT int32_t EDBComponent_GetNumberOfPins(void* h)
{
    LOCK;
    Obj* comp = need(h, "EDBComponent_GetNumberOfPins", "Component");
    int32_t n = 0;
    for (Obj* m : comp ? members(comp) : std::vector<Obj*>())
        if (m->kind == "PadstackInstance" && m->num("IsLayoutPin")) ++n;
    return n;
}

EXPORT bool EDBComponent_SetComponentType(void* h, int32_t type)
{
    LOCK;
    const char* fn = "EDBComponent_SetComponentType";
    Obj* comp = need(h, fn, "Component");
    if (!comp) return false;
    if (type < CT_Other || type > CT_IO) { error(std::string(fn) + ": unknown component type " + std::to_string(type)); return false; }
    comp->type = type;
    return true;
}

EXPORT int32_t EDBComponent_GetComponentType(void* h) { LOCK; Obj* comp = need(h, "EDBComponent_GetComponentType", "Component"); return comp ? comp->type : CT_Other; }

// ---------------------------------------------------------------- placement of hierarchy objects

static std::string text_or(const Obj* o, const std::string& key, const char* dflt)
{
    std::string t = o->str(key);
    return t.empty() ? dflt : t;
}

static double num_of(Obj* o, const std::string& key, const char* dflt) { return eval_or_zero(text_or(o, key, dflt), variable_server(o)); }

EXPORT bool EDBHierarchyObj_GetTransform(void* h, double* s, double* r, bool* mir, double* x, double* y)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_GetTransform");
    if (!o) return false;
    if (s) *s = num_of(o, "Scale", "1");
    if (r) *r = num_of(o, "Rotation", "0");
    if (mir) *mir = o->num("Mirror") != 0;
    if (x) *x = num_of(o, "XOffset", "0");
    if (y) *y = num_of(o, "YOffset", "0");
    return true;
}

EXPORT bool EDBHierarchyObj_SetTransform(void* h, double s, double r, int32_t mir, double x, double y)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_SetTransform");
    if (!o) return false;
    o->s["Scale"] = fmt(s);
    o->s["Rotation"] = fmt(r);
    o->d["Mirror"] = mir != 0;
    o->s["XOffset"] = fmt(x);
    o->s["YOffset"] = fmt(y);
    return true;
}

EXPORT bool EDBHierarchyObj_GetTransformValue(void* h, void** s, void** r, bool* mir, void** x, void** y)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_GetTransformValue");
    if (s) *s = o ? get_value(o, "Scale", "1") : nullptr;
    if (r) *r = o ? get_value(o, "Rotation") : nullptr;
    if (mir) *mir = o && o->num("Mirror") != 0;
    if (x) *x = o ? get_value(o, "XOffset") : nullptr;
    if (y) *y = o ? get_value(o, "YOffset") : nullptr;
    return o != nullptr;
}

EXPORT bool EDBHierarchyObj_SetTransformValue(void* h, void* s, void* r, int32_t mir, void* x, void* y)
{
    LOCK;
    const char* fn = "EDBHierarchyObj_SetTransformValue";
    Obj* o = need_hier(h, fn);
    if (!o) return false;
    for (void* v : {s, r, x, y})
        if (!need(v, fn, "Value")) return false;
    set_value(o, "Scale", s);
    set_value(o, "Rotation", r);
    o->d["Mirror"] = mir != 0;
    set_value(o, "XOffset", x);
    set_value(o, "YOffset", y);
    return true;
}

EXPORT bool EDBHierarchyObj_GetName(void* h, StrCb cb)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_GetName");
    ret_str(cb, o ? o->name() : "");
    return o != nullptr;
}

EXPORT bool EDBHierarchyObj_SetName(void* h, const char* name)
{
    LOCK;
    const char* fn = "EDBHierarchyObj_SetName";
    Obj* o = need_hier(h, fn);
    if (!o || !name_ok(layout_of(o), obj_type(o), o, cstr(name), fn)) return false;
    o->s["Name"] = cstr(name);
    return true;
}

EXPORT void* EDBHierarchyObj_GetComponent(void* h) { LOCK; Obj* o = need_hier(h, "EDBHierarchyObj_GetComponent"); return o ? o->ref("Def") : nullptr; }

EXPORT void* EDBHierarchyObj_GetPlacementLayer(void* h)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_GetPlacementLayer");
    std::string name = o ? o->str("PlacementLayer") : "";
    return name.empty() ? nullptr : layout_layer(layout_of(o), name);
}

// A layer that the object's layout stackup has.
EXPORT bool EDBHierarchyObj_SetPlacementLayer(void* h, void* hLayer)
{
    LOCK;
    const char* fn = "EDBHierarchyObj_SetPlacementLayer";
    Obj* o = need_hier(h, fn);
    Obj* layer = o ? need(hLayer, fn, "Layer") : nullptr;
    if (!layer) return false;
    if (!layout_layer(layout_of(o), layer->name())) { error(std::string(fn) + ": the layout has no layer " + layer->name()); return false; }
    o->s["PlacementLayer"] = layer->name();
    return true;
}

EXPORT int32_t EDBHierarchyObj_GetLocation(void* h, double* x, double* y)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_GetLocation");
    if (x) *x = o ? num_of(o, "XOffset", "0") : 0;
    if (y) *y = o ? num_of(o, "YOffset", "0") : 0;
    return o != nullptr;
}

EXPORT int32_t EDBHierarchyObj_SetLocation(void* h, double x, double y)
{
    LOCK;
    Obj* o = need_hier(h, "EDBHierarchyObj_SetLocation");
    if (!o) return 0;
    o->s["XOffset"] = fmt(x);
    o->s["YOffset"] = fmt(y);
    return 1;
}

// A parameter that was never overridden records an Error.
EXPORT void* EDBHierarchyObj_GetParameterOverride(void* h, const char* param)
{
    LOCK;
    const char* fn = "EDBHierarchyObj_GetParameterOverride";
    Obj* o = need_hier(h, fn);
    if (!o) return nullptr;
    std::string key = "Param:" + cstr(param);
    if (!o->s.count(key)) { error(std::string(fn) + ": the parameter " + cstr(param) + " has no override"); return nullptr; }
    return get_value(o, key);
}

EXPORT bool EDBHierarchyObj_SetParameterOverride(void* h, const char* param, void* value)
{
    LOCK;
    const char* fn = "EDBHierarchyObj_SetParameterOverride";
    Obj* o = need_hier(h, fn);
    if (!o || !need(value, fn, "Value")) return false;
    if (cstr(param).empty()) { error(std::string(fn) + ": the parameter name is empty"); return false; }
    set_value(o, "Param:" + cstr(param), value);
    return true;
}

GET_NUM(EDBTerm_GetSolveIndependentPreference, bool, "", "SolveIndependent")
SET_NUM(EDBTerm_PutSolveIndependentPreference, bool, int32_t, "", "SolveIndependent")

// ---------------------------------------------------------------- pin groups

static std::vector<double>& pin_ids(Obj* group) { return group->v["PinIds"]; }

static bool has_pin(Obj* group, const Obj* inst)
{
    std::vector<double>& ids = pin_ids(group);
    return std::find(ids.begin(), ids.end(), (double)inst->id) != ids.end();
}

// A live padstack instance of the layout; otherwise an Error.
static Obj* layout_pin(Obj* layout, void* h, const char* fn)
{
    Obj* inst = need(h, fn, "PadstackInstance");
    if (inst && layout_of(inst) != layout) { error(std::string(fn) + ": the padstack instance is in another layout"); return nullptr; }
    return inst;
}

EXPORT void* EDBPinGroup_Create(void* hLayout, const char* name, void** pins, int32_t count)
{
    LOCK;
    const char* fn = "EDBPinGroup_Create";
    Obj* layout = need(hLayout, fn, "Layout");
    if (!layout) return nullptr;
    std::vector<double> ids;
    for (int32_t i = 0; i < count; ++i) {
        Obj* inst = layout_pin(layout, pins ? pins[i] : nullptr, fn);
        if (!inst) return nullptr;
        if (std::find(ids.begin(), ids.end(), (double)inst->id) == ids.end()) ids.push_back((double)inst->id);
    }
    Obj* group = create_obj(layout, fn, "PinGroup", name, OT_PinGroup);
    if (group) pin_ids(group) = ids;
    return group;
}

EXPORT void* EDBPinGroup_FindByName(void* layout, const char* name) { LOCK; return find_named(need(layout, "EDBPinGroup_FindByName", "Layout"), OT_PinGroup, "PinGroup", cstr(name)); }

// "<prefix>_<n>" (prefix "PinGroup" when empty) with the smallest n from 1 that no pin group has.
EXPORT bool EDBPinGroup_GetUniqueName(void* hLayout, const char* prefix, StrCb cb)
{
    LOCK;
    Obj* layout = need(hLayout, "EDBPinGroup_GetUniqueName", "Layout");
    if (!layout) { ret_str(cb, ""); return false; }
    std::string base = cstr(prefix).empty() ? "PinGroup" : cstr(prefix), name;
    for (int n = 1; find_named(layout, OT_PinGroup, "", name = base + "_" + std::to_string(n)); ++n) {}
    ret_str(cb, name);
    return true;
}

GET_STR(EDBPinGroup_GetName, bool, "PinGroup", "Name")

// False when the pin is in the group already.
EXPORT bool EDBPinGroup_AddPin(void* h, void* hPin)
{
    LOCK;
    const char* fn = "EDBPinGroup_AddPin";
    Obj* group = need(h, fn, "PinGroup");
    Obj* inst = group ? layout_pin(layout_of(group), hPin, fn) : nullptr;
    if (!inst || has_pin(group, inst)) return false;
    pin_ids(group).push_back((double)inst->id);
    return true;
}

// False when the pin is not in the group.
EXPORT bool EDBPinGroup_RemovePin(void* h, void* hPin)
{
    LOCK;
    const char* fn = "EDBPinGroup_RemovePin";
    Obj* group = need(h, fn, "PinGroup");
    Obj* inst = group ? need(hPin, fn, "PadstackInstance") : nullptr;
    if (!inst || !has_pin(group, inst)) return false;
    std::vector<double>& ids = pin_ids(group);
    ids.erase(std::find(ids.begin(), ids.end(), (double)inst->id));
    return true;
}

// The group's pins that are still live in its layout, in order.
EXPORT bool EDBPinGroup_GetPins(void* h, LongVecCb cb)
{
    LOCK;
    Obj* group = need(h, "EDBPinGroup_GetPins", "PinGroup");
    std::vector<Obj*> pins;
    for (double id : group ? pin_ids(group) : std::vector<double>())
        if (Obj* inst = find_by_id(layout_of(group), (int64_t)id); inst && inst->kind == "PadstackInstance") pins.push_back(inst);
    ret_objs(cb, pins);
    return group != nullptr;
}

EXPORT void* EDBPinGroup_GetPinGroupTerm(void* h)
{
    LOCK;
    Obj* group = need(h, "EDBPinGroup_GetPinGroupTerm", "PinGroup");
    for (Obj* t : kids(layout_of(group), "Terminal"))
        if (t->ref("PinGroup") == group) return t;
    return nullptr;
}
