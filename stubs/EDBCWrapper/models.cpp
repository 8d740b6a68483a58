// Stand-in for the native engine library EDBCWrapper (see README.md): what a component is electrically.
// Component properties (Cell/Hierarchy/Component.cs: RLC, IC, IO) with their die, solder-ball and port
// properties, the circuit models set on them (Cell/Hierarchy/...Model.cs), a component's property
// (Cell/Component.cs), and the component models of a component definition (Definition/ComponentModel.cs,
// NPortComponentModel.cs, DynamicLinkComponentModel.cs, ComponentDef.cs) with their SimulationSettings.
//
// Properties, models and settings are free objects (no owner) until they are set on something: a setter
// stores a copy as a child of the holder and a getter hands out a copy, which keeps the variable server the
// holder's values evaluate in (free_copy). Component models are the exception:
// ComponentDef.AddComponentModel moves the free model itself under the definition (so that the caller's
// handle stays the definition's model) and RemoveComponentModel makes it free again.
#include "store.h"

namespace {

enum PropType { RLC = 0, IC = 1, IO = 2, InValidType = 3 };
enum ModelKind { InvalidModel = -1, PinPairModel = 0, SParameterModel = 1, NetlistModel = 2, LibraryModel = 3, SPICEModel = 4 };
enum CompModelKind { NPortModel = 0, DynamicLinkModel = 1 };
enum ComponentType { Other = 0, Resistor, Inductor, Capacitor, ICType, IOType };
enum SolderballShape { NoSolderball = 0, Cylinder = 1, Spheroid = 2, UnknownShape = 3 };

Obj* first_kid(const Obj* o, const std::string& kind, int32_t type = -1)
{
    for (Obj* c : kids(o, kind, type)) return c;
    return nullptr;
}

// Replaces the holder's child of that kind (and type, if given) with a copy of src.
void put_copy(Obj* holder, Obj* src, int32_t type = -1)
{
    for (Obj* c : kids(holder, src->kind, type)) kill(c);
    clone(src, holder);
}

// A copy of the holder's child of that kind, else a new free object of that kind.
Obj* copy_or_new(Obj* holder, const std::string& kind)
{
    Obj* c = first_kid(holder, kind);
    return c ? free_copy(c) : make(kind, nullptr);
}

// The object when it is live and of that kind and, when type >= 0, of that type; else an Error.
Obj* need_typed(void* h, const char* fn, const std::string& kind, int32_t type, const char* what)
{
    Obj* o = need(h, fn, kind);
    if (o && type >= 0 && o->type != type) {
        error(std::string(fn) + ": the " + kind + " is not a " + what);
        return nullptr;
    }
    return o;
}

Obj* need_prop(void* h, const char* fn, int32_t type = -1)
{
    static const char* names[] = {"RLC property", "IC property", "IO property"};
    return need_typed(h, fn, "ComponentProperty", type, type >= 0 ? names[type] : "");
}

Obj* need_model(void* h, const char* fn, int32_t type)
{
    static const char* names[] = {"PinPairModel", "SParameterModel", "NetlistModel", "LibraryModel", "SPICEModel"};
    return need_typed(h, fn, "Model", type, names[type]);
}

Obj* need_comp_model(void* h, const char* fn, int32_t type = -1)
{
    return need_typed(h, fn, "ComponentModel", type, type == NPortModel ? "NPortComponentModel" : "DynamicLinkComponentModel");
}

// Same kind, type, properties and (recursively) children.
bool same_content(const Obj* a, const Obj* b)
{
    if (a->kind != b->kind || a->type != b->type || a->s != b->s || a->d != b->d || a->v != b->v) return false;
    for (auto& [key, x] : a->r)
        if (a->ref(key) != b->ref(key)) return false;
    for (auto& [key, x] : b->r)
        if (a->ref(key) != b->ref(key)) return false;
    auto ka = kids(a, ""), kb = kids(b, "");
    if (ka.size() != kb.size()) return false;
    for (size_t i = 0; i < ka.size(); ++i)
        if (!same_content(ka[i], kb[i])) return false;
    return true;
}

// Moves o under owner (null: makes it free).
void reparent(Obj* o, Obj* owner)
{
    if (o->owner) {
        auto& sib = o->owner->children;
        for (size_t i = 0; i < sib.size(); ++i)
            if (sib[i] == o) { sib.erase(sib.begin() + i); break; }
    }
    o->owner = owner;
    if (owner) owner->children.push_back(o);
}

void set_num_text(Obj* o, const std::string& key, double x) { o->s[key] = fmt(x); }

// Both values of a pair stored as text; a null handle is refused.
bool set_value_pair(Obj* o, const char* fn, const std::string& k1, void* v1, const std::string& k2, void* v2)
{
    if (!live(v1) || !live(v2)) { error(std::string(fn) + ": a value is null"); return false; }
    set_value(o, k1, v1);
    set_value(o, k2, v2);
    return true;
}

Obj* new_prop(int32_t type)
{
    Obj* p = make("ComponentProperty", nullptr, type);
    // An RLC property starts with an empty pin-pair model, where its R, L and C values go.
    if (type == RLC) make("Model", p, PinPairModel);
    return p;
}

} // namespace

// ---------------------------------------------------------------- component properties

EXPORT void* EDBRLCComponentProperty_New() { LOCK; return new_prop(RLC); }
EXPORT void* EDBICComponentProperty_New() { LOCK; return new_prop(IC); }
EXPORT void* EDBIOComponentProperty_New() { LOCK; return new_prop(IO); }
DELETE_FN(EDBComponentProperty_Delete)

EXPORT int32_t EDBComponentProperty_GetType(void* h)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_GetType");
    return p ? p->type : InValidType;
}

EXPORT void* EDBComponentProperty_Clone(void* h)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_Clone");
    return p ? free_copy(p) : nullptr;
}

EXPORT bool EDBComponentProperty_Equal(void* a, void* b)
{
    LOCK;
    Obj* p = need_prop(a, "EDBComponentProperty_Equal");
    Obj* q = need_prop(b, "EDBComponentProperty_Equal");
    return p && q && same_content(p, q);
}

SET_VAL(EDBComponentProperty_SetPackageMountingOffset, bool, "ComponentProperty", "PackageMountingOffset")
GET_VAL(EDBComponentProperty_GetPackageMountingOffset, "ComponentProperty", "PackageMountingOffset")
GET_REF(EDBComponentProperty_GetPackageDef, "ComponentProperty", "PackageDef")

EXPORT bool EDBComponentProperty_SetPackageDef(void* h, void* pkg)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_SetPackageDef");
    if (!p) return false;
    // A null definition clears it; anything else must be a live package definition.
    Obj* def = pkg ? need(pkg, "EDBComponentProperty_SetPackageDef", "PackageDef") : nullptr;
    if (pkg && !def) return false;
    p->r["PackageDef"] = def;
    return true;
}

EXPORT bool EDBComponentProperty_SetModel(void* h, void* model)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_SetModel");
    Obj* m = need(model, "EDBComponentProperty_SetModel", "Model");
    if (!p || !m) return false;
    put_copy(p, m);
    return true;
}

// The property's own model: Model.Create copies it for the caller.
EXPORT void* EDBComponentProperty_GetModel(void* h)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_GetModel");
    if (!p) return nullptr;
    Obj* m = first_kid(p, "Model");
    if (!m) error("EDBComponentProperty_GetModel: the property has no model");
    return m;
}

EXPORT bool EDBComponentProperty_IsEnabled(void* h) { LOCK; Obj* p = need_prop(h, "EDBComponentProperty_IsEnabled", RLC); return p && p->num("Enabled"); }

EXPORT bool EDBComponentProperty_SetIsEnabled(void* h, int32_t enabled)
{
    LOCK;
    Obj* p = need_prop(h, "EDBComponentProperty_SetIsEnabled", RLC);
    if (p) p->d["Enabled"] = enabled != 0;
    return p != nullptr;
}

// Sets/gets a copy of a die, solder-ball or port property on an IC or IO property.
static bool set_sub(void* h, void* sub, const char* fn, int32_t type, const char* kind)
{
    Obj* p = need_prop(h, fn, type);
    Obj* s = need(sub, fn, kind);
    if (!p || !s) return false;
    put_copy(p, s);
    return true;
}

static void* get_sub(void* h, const char* fn, int32_t type, const char* kind)
{
    Obj* p = need_prop(h, fn, type);
    return p ? copy_or_new(p, kind) : nullptr;
}

EXPORT bool EDBICComponentProperty_SetDieProperty(void* h, void* s) { LOCK; return set_sub(h, s, "EDBICComponentProperty_SetDieProperty", IC, "DieProperty"); }
EXPORT void* EDBICComponentProperty_GetDieProperty(void* h) { LOCK; return get_sub(h, "EDBICComponentProperty_GetDieProperty", IC, "DieProperty"); }
EXPORT bool EDBICComponentProperty_SetSolderBallProperty(void* h, void* s) { LOCK; return set_sub(h, s, "EDBICComponentProperty_SetSolderBallProperty", IC, "SolderBallProperty"); }
EXPORT void* EDBICComponentProperty_GetSolderBallProperty(void* h) { LOCK; return get_sub(h, "EDBICComponentProperty_GetSolderBallProperty", IC, "SolderBallProperty"); }
EXPORT bool EDBICComponentProperty_SetPortProperty(void* h, void* s) { LOCK; return set_sub(h, s, "EDBICComponentProperty_SetPortProperty", IC, "PortProperty"); }
EXPORT void* EDBICComponentProperty_GetPortProperty(void* h) { LOCK; return get_sub(h, "EDBICComponentProperty_GetPortProperty", IC, "PortProperty"); }
EXPORT bool EDBIOComponentProperty_SetSolderBallProperty(void* h, void* s) { LOCK; return set_sub(h, s, "EDBIOComponentProperty_SetSolderBallProperty", IO, "SolderBallProperty"); }
EXPORT void* EDBIOComponentProperty_GetSolderBallProperty(void* h) { LOCK; return get_sub(h, "EDBIOComponentProperty_GetSolderBallProperty", IO, "SolderBallProperty"); }
EXPORT bool EDBIOComponentProperty_SetPortProperty(void* h, void* s) { LOCK; return set_sub(h, s, "EDBIOComponentProperty_SetPortProperty", IO, "PortProperty"); }
EXPORT void* EDBIOComponentProperty_GetPortProperty(void* h) { LOCK; return get_sub(h, "EDBIOComponentProperty_GetPortProperty", IO, "PortProperty"); }

// ---------------------------------------------------------------- a component's property

// The property a component has before one is set: by its component type (the Component's `type`).
static Obj* default_prop(Obj* comp)
{
    return new_prop(comp->type == ICType ? IC : comp->type == IOType ? IO : RLC);
}

EXPORT void* EDBComponent_GetComponentProperty(void* h)
{
    LOCK;
    Obj* comp = need(h, "EDBComponent_GetComponentProperty", "Component");
    if (!comp) return nullptr;
    Obj* p = first_kid(comp, "ComponentProperty");
    return p ? free_copy(p) : default_prop(comp);
}

EXPORT void* EDBComponent_GetRLCComponentProperty(void* h)
{
    LOCK;
    Obj* p = static_cast<Obj*>(EDBComponent_GetComponentProperty(h));
    return p && p->type == RLC ? p : nullptr;
}

EXPORT bool EDBComponent_SetComponentProperty(void* h, void* prop)
{
    LOCK;
    Obj* comp = need(h, "EDBComponent_SetComponentProperty", "Component");
    Obj* p = need_prop(prop, "EDBComponent_SetComponentProperty");
    if (!comp || !p) return false;
    put_copy(comp, p);
    return true;
}

// ---------------------------------------------------------------- die property

EXPORT void* EDBDieProperty_New() { LOCK; return make("DieProperty", nullptr); }
DELETE_FN(EDBDieProperty_Delete)
GET_NUM(EDBDieProperty_GetType, int32_t, "DieProperty", "Type")
SET_NUM(EDBDieProperty_SetType, bool, int32_t, "DieProperty", "Type")
GET_NUM(EDBDieProperty_GetOrientation, int32_t, "DieProperty", "Orientation")
SET_NUM(EDBDieProperty_SetOrientation, bool, int32_t, "DieProperty", "Orientation")
EXPORT double EDBDieProperty_GetHeight(void* h) { LOCK; Obj* o = need(h, "EDBDieProperty_GetHeight", "DieProperty"); return o ? value_num(o, "Height") : 0; }
EXPORT bool EDBDieProperty_SetHeight(void* h, double x) { LOCK; Obj* o = need(h, "EDBDieProperty_SetHeight", "DieProperty"); if (o) set_num_text(o, "Height", x); return o != nullptr; }
GET_VAL(EDBDieProperty_GetHeightValue, "DieProperty", "Height")
SET_VAL(EDBDieProperty_SetHeightValue, bool, "DieProperty", "Height")
EXPORT void* EDBDieProperty_Clone(void* h) { LOCK; Obj* o = need(h, "EDBDieProperty_Clone", "DieProperty"); return o ? free_copy(o) : nullptr; }

// ---------------------------------------------------------------- solder-ball property

EXPORT void* EDBSolderBallProperty_New() { LOCK; return make("SolderBallProperty", nullptr); }
DELETE_FN(EDBSolderBallProperty_Delete)
GET_NUM(EDBSolderBallProperty_GetShape, int32_t, "SolderBallProperty", "Shape")
GET_NUM(EDBSolderBallProperty_GetPlacement, int32_t, "SolderBallProperty", "Placement")

EXPORT int32_t EDBSolderBallProperty_SetShape(void* h, int32_t shape)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_SetShape", "SolderBallProperty");
    if (!o) return 0;
    if (shape < NoSolderball || shape > UnknownShape) { error("EDBSolderBallProperty_SetShape: no solder-ball shape " + std::to_string(shape)); return 0; }
    o->d["Shape"] = shape;
    return 1;
}

EXPORT bool EDBSolderBallProperty_SetPlacement(void* h, int32_t placement)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_SetPlacement", "SolderBallProperty");
    if (!o) return false;
    if (placement < 0 || placement > 2) { error("EDBSolderBallProperty_SetPlacement: no placement " + std::to_string(placement)); return false; }
    o->d["Placement"] = placement;
    return true;
}

EXPORT bool EDBSolderBallProperty_GetDiameter(void* h, double* d1, double* d2)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_GetDiameter", "SolderBallProperty");
    if (d1) *d1 = o ? value_num(o, "Diameter") : 0;
    if (d2) *d2 = o ? value_num(o, "MidDiameter") : 0;
    return o != nullptr;
}

EXPORT bool EDBSolderBallProperty_SetDiameter(void* h, double d1, double d2)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_SetDiameter", "SolderBallProperty");
    if (!o) return false;
    set_num_text(o, "Diameter", d1);
    set_num_text(o, "MidDiameter", d2);
    return true;
}

EXPORT bool EDBSolderBallProperty_GetDiameterValue(void* h, void** d1, void** d2)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_GetDiameterValue", "SolderBallProperty");
    if (d1) *d1 = o ? get_value(o, "Diameter") : nullptr;
    if (d2) *d2 = o ? get_value(o, "MidDiameter") : nullptr;
    return o != nullptr;
}

EXPORT bool EDBSolderBallProperty_SetDiameterValue(void* h, void* d1, void* d2)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_SetDiameterValue", "SolderBallProperty");
    return o && set_value_pair(o, "EDBSolderBallProperty_SetDiameterValue", "Diameter", d1, "MidDiameter", d2);
}

EXPORT double EDBSolderBallProperty_GetHeight(void* h) { LOCK; Obj* o = need(h, "EDBSolderBallProperty_GetHeight", "SolderBallProperty"); return o ? value_num(o, "Height") : 0; }
EXPORT bool EDBSolderBallProperty_SetHeight(void* h, double x) { LOCK; Obj* o = need(h, "EDBSolderBallProperty_SetHeight", "SolderBallProperty"); if (o) set_num_text(o, "Height", x); return o != nullptr; }
GET_VAL(EDBSolderBallProperty_GetHeightValue, "SolderBallProperty", "Height")
SET_VAL(EDBSolderBallProperty_SetHeightValue, bool, "SolderBallProperty", "Height")
GET_STR(EDBSolderBallProperty_GetMaterialName, bool, "SolderBallProperty", "Material")
SET_STR(EDBSolderBallProperty_SetMaterialName, bool, "SolderBallProperty", "Material")

// A ball is there when it has a real shape (cylinder or spheroid) and a diameter.
EXPORT bool EDBSolderBallProperty_UsesSolderball(void* h)
{
    LOCK;
    Obj* o = need(h, "EDBSolderBallProperty_UsesSolderball", "SolderBallProperty");
    if (!o) return false;
    int shape = (int)o->num("Shape");
    return (shape == Cylinder || shape == Spheroid) && value_num(o, "Diameter") > 0;
}

// Replaces each stored expression by its number.
EXPORT void EDBSolderBallProperty_RemoveParameterization(void* h)
{
    LOCK;
    QUIET;
    Obj* o = need(h, "EDBSolderBallProperty_RemoveParameterization", "SolderBallProperty");
    if (!o) return;
    for (const char* key : {"Diameter", "MidDiameter", "Height"})
        if (o->s.count(key)) set_num_text(o, key, value_num(o, key));
}

EXPORT void* EDBSolderBallProperty_Clone(void* h) { LOCK; Obj* o = need(h, "EDBSolderBallProperty_Clone", "SolderBallProperty"); return o ? free_copy(o) : nullptr; }

EXPORT bool EDBSolderBallProperty_Equal(void* a, void* b)
{
    LOCK;
    Obj* p = need(a, "EDBSolderBallProperty_Equal", "SolderBallProperty");
    Obj* q = need(b, "EDBSolderBallProperty_Equal", "SolderBallProperty");
    return p && q && same_content(p, q);
}

// ---------------------------------------------------------------- port property

EXPORT void* EDBPortProperty_New() { LOCK; return make("PortProperty", nullptr); }
DELETE_FN(EDBPortProperty_Delete)
EXPORT double EDBPortProperty_GetReferenceHeight(void* h) { LOCK; Obj* o = need(h, "EDBPortProperty_GetReferenceHeight", "PortProperty"); return o ? value_num(o, "ReferenceHeight") : 0; }
EXPORT bool EDBPortProperty_SetReferenceHeight(void* h, double x) { LOCK; Obj* o = need(h, "EDBPortProperty_SetReferenceHeight", "PortProperty"); if (o) set_num_text(o, "ReferenceHeight", x); return o != nullptr; }
GET_VAL(EDBPortProperty_GetReferenceHeightValue, "PortProperty", "ReferenceHeight")
SET_VAL(EDBPortProperty_SetReferenceHeightValue, bool, "PortProperty", "ReferenceHeight")
GET_NUM(EDBPortProperty_GetReferenceSizeAuto, bool, "PortProperty", "ReferenceSizeAuto")
EXPORT bool EDBPortProperty_SetReferenceSizeAuto(void* h, int32_t on) { LOCK; Obj* o = need(h, "EDBPortProperty_SetReferenceSizeAuto", "PortProperty"); if (o) o->d["ReferenceSizeAuto"] = on != 0; return o != nullptr; }

EXPORT bool EDBPortProperty_GetReferenceSize(void* h, double* x, double* y)
{
    LOCK;
    Obj* o = need(h, "EDBPortProperty_GetReferenceSize", "PortProperty");
    if (x) *x = o ? value_num(o, "ReferenceSizeX") : 0;
    if (y) *y = o ? value_num(o, "ReferenceSizeY") : 0;
    return o != nullptr;
}

EXPORT bool EDBPortProperty_GetReferenceSizeValue(void* h, void** x, void** y)
{
    LOCK;
    Obj* o = need(h, "EDBPortProperty_GetReferenceSizeValue", "PortProperty");
    if (x) *x = o ? get_value(o, "ReferenceSizeX") : nullptr;
    if (y) *y = o ? get_value(o, "ReferenceSizeY") : nullptr;
    return o != nullptr;
}

EXPORT bool EDBPortProperty_SetReferenceSize(void* h, double x, double y)
{
    LOCK;
    Obj* o = need(h, "EDBPortProperty_SetReferenceSize", "PortProperty");
    if (!o) return false;
    set_num_text(o, "ReferenceSizeX", x);
    set_num_text(o, "ReferenceSizeY", y);
    return true;
}

EXPORT bool EDBPortProperty_SetReferenceSizeValue(void* h, void* x, void* y)
{
    LOCK;
    Obj* o = need(h, "EDBPortProperty_SetReferenceSizeValue", "PortProperty");
    return o && set_value_pair(o, "EDBPortProperty_SetReferenceSizeValue", "ReferenceSizeX", x, "ReferenceSizeY", y);
}

EXPORT double EDBPortProperty_GetReferenceSizeY(void* h) { LOCK; Obj* o = need(h, "EDBPortProperty_GetReferenceSizeY", "PortProperty"); return o ? value_num(o, "ReferenceSizeY") : 0; }
EXPORT bool EDBPortProperty_SetReferenceSizeY(void* h, double y) { LOCK; Obj* o = need(h, "EDBPortProperty_SetReferenceSizeY", "PortProperty"); if (o) set_num_text(o, "ReferenceSizeY", y); return o != nullptr; }
EXPORT void* EDBPortProperty_Clone(void* h) { LOCK; Obj* o = need(h, "EDBPortProperty_Clone", "PortProperty"); return o ? free_copy(o) : nullptr; }

// ---------------------------------------------------------------- circuit models

EXPORT void* EDBModel_New() { LOCK; return make("Model", nullptr, InvalidModel); }
EXPORT void* EDBNetlistModel_New() { LOCK; return make("Model", nullptr, NetlistModel); }
EXPORT void* EDBRLCPinPairModel_New() { LOCK; return make("Model", nullptr, PinPairModel); }
EXPORT void* EDBSParameterModel_New() { LOCK; return make("Model", nullptr, SParameterModel); }
EXPORT void* EDBSPICEModel_New() { LOCK; return make("Model", nullptr, SPICEModel); }

EXPORT int32_t EDBModel_GetType(void* h) { LOCK; Obj* m = need(h, "EDBModel_GetType", "Model"); return m ? m->type : InvalidModel; }
EXPORT void* EDBModel_Clone(void* h) { LOCK; Obj* m = need(h, "EDBModel_Clone", "Model"); return m ? free_copy(m) : nullptr; }
EXPORT void* EDBRLCPinPairModel_Clone(void* h) { LOCK; Obj* m = need_model(h, "EDBRLCPinPairModel_Clone", PinPairModel); return m ? free_copy(m) : nullptr; }

// A text of a model of one type: getters pass it, setters store it.
static bool model_text(void* h, const char* fn, int32_t type, const char* key, StrCb cb)
{
    Obj* m = need_model(h, fn, type);
    ret_str(cb, m ? m->str(key) : "");
    return m != nullptr;
}

static bool set_model_text(void* h, const char* fn, int32_t type, const char* key, const char* text)
{
    Obj* m = need_model(h, fn, type);
    if (m) m->s[key] = cstr(text);
    return m != nullptr;
}

EXPORT bool EDBNetlistModel_GetNetList(void* h, StrCb cb) { LOCK; return model_text(h, "EDBNetlistModel_GetNetList", NetlistModel, "Netlist", cb); }
EXPORT int32_t EDBNetlistModel_SetNetList(void* h, const char* t) { LOCK; return set_model_text(h, "EDBNetlistModel_SetNetList", NetlistModel, "Netlist", t); }
EXPORT bool EDBSParameterModel_GetComponentModelName(void* h, StrCb cb) { LOCK; return model_text(h, "EDBSParameterModel_GetComponentModelName", SParameterModel, "ComponentModelName", cb); }
EXPORT int32_t EDBSParameterModel_SetComponentModelName(void* h, const char* t) { LOCK; return set_model_text(h, "EDBSParameterModel_SetComponentModelName", SParameterModel, "ComponentModelName", t); }
EXPORT bool EDBSParameterModel_GetReferenceNet(void* h, StrCb cb) { LOCK; return model_text(h, "EDBSParameterModel_GetReferenceNet", SParameterModel, "ReferenceNet", cb); }
EXPORT int32_t EDBSParameterModel_SetReferenceNet(void* h, const char* t) { LOCK; return set_model_text(h, "EDBSParameterModel_SetReferenceNet", SParameterModel, "ReferenceNet", t); }
EXPORT bool EDBSPICEModel_GetModelPath(void* h, StrCb cb) { LOCK; return model_text(h, "EDBSPICEModel_GetModelPath", SPICEModel, "ModelPath", cb); }
EXPORT int32_t EDBSPICEModel_SetModelPath(void* h, const char* t) { LOCK; return set_model_text(h, "EDBSPICEModel_SetModelPath", SPICEModel, "ModelPath", t); }
EXPORT bool EDBSPICEModel_GetModelName(void* h, StrCb cb) { LOCK; return model_text(h, "EDBSPICEModel_GetModelName", SPICEModel, "ModelName", cb); }
EXPORT int32_t EDBSPICEModel_SetModelName(void* h, const char* t) { LOCK; return set_model_text(h, "EDBSPICEModel_SetModelName", SPICEModel, "ModelName", t); }
EXPORT int32_t EDBSPICEModel_SetSubCkt(void* h, const char* t) { LOCK; return set_model_text(h, "EDBSPICEModel_SetSubCkt", SPICEModel, "SubCkt", t); }

// A SPICE model maps each of its terminals to one pin: children "TerminalPin" (Name = terminal, Pin).
EXPORT int32_t EDBSPICEModel_AddTerminalPinPair(void* h, const char* terminal, const char* pin)
{
    LOCK;
    Obj* m = need_model(h, "EDBSPICEModel_AddTerminalPinPair", SPICEModel);
    if (!m) return 0;
    std::string t = cstr(terminal), p = cstr(pin);
    if (t.empty() || p.empty()) { error("EDBSPICEModel_AddTerminalPinPair: the terminal or the pin is empty"); return 0; }
    Obj* tp = find_kid(m, "TerminalPin", t);
    if (!tp) { tp = make("TerminalPin", m); tp->s["Name"] = t; }
    tp->s["Pin"] = p;
    return 1;
}

EXPORT int32_t EDBSPICEModel_RemoveTerminalPinPair(void* h, const char* terminal)
{
    LOCK;
    Obj* m = need_model(h, "EDBSPICEModel_RemoveTerminalPinPair", SPICEModel);
    Obj* tp = m ? find_kid(m, "TerminalPin", cstr(terminal)) : nullptr;
    kill(tp);
    return tp != nullptr;
}

// A pin-pair model keeps one child "PinPairRlc" per ordered pin pair (Pin1, Pin2, R, L, C as text, the
// enabled flags and IsParallel).
static Obj* find_pair(Obj* m, const std::string& p1, const std::string& p2)
{
    for (Obj* c : kids(m, "PinPairRlc"))
        if (c->str("Pin1") == p1 && c->str("Pin2") == p2) return c;
    return nullptr;
}

EXPORT bool EDBRLCPinPairModel_SetRLC(void* h, const char* p1, const char* p2, void* r, int32_t re, void* l, int32_t le,
                                      void* c, int32_t ce, int32_t parallel)
{
    LOCK;
    const char* fn = "EDBRLCPinPairModel_SetRLC";
    Obj* m = need_model(h, fn, PinPairModel);
    if (!m) return false;
    std::string a = cstr(p1), b = cstr(p2);
    if (a.empty() || b.empty() || a == b) { error(std::string(fn) + ": a pin pair needs two different, named pins"); return false; }
    if (!live(r) || !live(l) || !live(c)) { error(std::string(fn) + ": a value is null"); return false; }
    Obj* pp = find_pair(m, a, b);
    if (!pp) { pp = make("PinPairRlc", m); pp->s["Pin1"] = a; pp->s["Pin2"] = b; }
    set_value(pp, "R", r);
    set_value(pp, "L", l);
    set_value(pp, "C", c);
    pp->d["REnabled"] = re != 0;
    pp->d["LEnabled"] = le != 0;
    pp->d["CEnabled"] = ce != 0;
    pp->d["IsParallel"] = parallel != 0;
    return true;
}

// False, without a message, for a pair the model does not have.
EXPORT bool EDBRLCPinPairModel_GetRLC(void* h, const char* p1, const char* p2, void** r, int32_t* re, void** l, int32_t* le,
                                      void** c, int32_t* ce, int32_t* parallel)
{
    LOCK;
    Obj* m = need_model(h, "EDBRLCPinPairModel_GetRLC", PinPairModel);
    Obj* pp = m ? find_pair(m, cstr(p1), cstr(p2)) : nullptr;
    if (r) *r = pp ? get_value(pp, "R") : nullptr;
    if (l) *l = pp ? get_value(pp, "L") : nullptr;
    if (c) *c = pp ? get_value(pp, "C") : nullptr;
    if (re) *re = pp && pp->num("REnabled");
    if (le) *le = pp && pp->num("LEnabled");
    if (ce) *ce = pp && pp->num("CEnabled");
    if (parallel) *parallel = pp && pp->num("IsParallel");
    return pp != nullptr;
}

EXPORT bool EDBRLCPinPairModel_DelRLC(void* h, const char* p1, const char* p2)
{
    LOCK;
    Obj* m = need_model(h, "EDBRLCPinPairModel_DelRLC", PinPairModel);
    Obj* pp = m ? find_pair(m, cstr(p1), cstr(p2)) : nullptr;
    kill(pp);
    return pp != nullptr;
}

// The pin-pair iterator is a free object holding a snapshot of the pairs; its end handle is itself.
EXPORT void* EDBRLCPinPairModel_BeginPinPairToRLCIterator(void* h, void** end)
{
    LOCK;
    Obj* m = need_model(h, "EDBRLCPinPairModel_BeginPinPairToRLCIterator", PinPairModel);
    Obj* it = m ? make("Iterator", nullptr) : nullptr;
    if (it) it->items = kids(m, "PinPairRlc");
    if (end) *end = it;
    return it;
}

EXPORT bool EDBRLCPinPairModel_PinPairToRLCIteratorAtEnd(void* iter, void* end)
{
    LOCK;
    Obj* it = live(iter);
    return !it || it->pos >= it->items.size();
}

EXPORT void* EDBRLCPinPairModel_MoveNextPinPairToRLCIterator(void* iter)
{
    LOCK;
    Obj* it = need(iter, "EDBRLCPinPairModel_MoveNextPinPairToRLCIterator", "Iterator");
    if (it && it->pos < it->items.size()) ++it->pos;
    return it;
}

EXPORT int32_t EDBRLCPinPairModel_GetPinPairFromPinPairToRLCIterator(void* iter, StrCb p1, StrCb p2)
{
    LOCK;
    Obj* it = need(iter, "EDBRLCPinPairModel_GetPinPairFromPinPairToRLCIterator", "Iterator");
    Obj* pp = it && it->pos < it->items.size() ? it->items[it->pos] : nullptr;
    ret_str(p1, pp ? pp->str("Pin1") : "");
    ret_str(p2, pp ? pp->str("Pin2") : "");
    return pp != nullptr;
}

EXPORT void EDBRLCPinPairModel_DeletePinPairToRLCIterator(void* iter, void* end)
{
    LOCK;
    if (Obj* it = live(iter)) kill(it);
    if (Obj* e = live(end)) kill(e);
}

// ---------------------------------------------------------------- simulation settings

// The highest value each setting takes for a solver type (Standard 0, Nexxim 2, HSpice 3); -1 (Invalid)
// means "not set" for all of them.
namespace {
enum Setting { Interp, Extrap, DC, Convol, Passivity };
const std::map<int32_t, std::vector<int32_t>>& setting_max()
{
    static const std::map<int32_t, std::vector<int32_t>> m = {
        {2, {1, 3, 6, 3, 3}},  // Nexxim
        {3, {3, 4, 3, 3, 3}},  // HSpice
        {0, {3, 4, 6, 3, 3}},  // Standard: either family
    };
    return m;
}
const char* setting_key[] = {"Interpolation", "Extrapolation", "DCBehavior", "Convolution", "PassivityEnforcement"};

int32_t get_setting(void* h, const char* fn, int which)
{
    Obj* o = need(h, fn, "SimulationSettings");
    return o ? (int32_t)o->num(setting_key[which], -1) : -1;
}

int32_t set_setting(void* h, const char* fn, int which, int32_t x)
{
    Obj* o = need(h, fn, "SimulationSettings");
    if (!o) return 0;
    auto m = setting_max().find(o->type);
    int32_t max = m == setting_max().end() ? -1 : m->second[which];
    if (x < -1 || x > max) {
        error(std::string(fn) + ": " + std::to_string(x) + " is no " + setting_key[which] + " of solver type " + std::to_string(o->type));
        return 0;
    }
    o->d[setting_key[which]] = x;
    return 1;
}
} // namespace

EXPORT void* EDBSimulationSettings_Create(int32_t type)
{
    LOCK;
    if (!setting_max().count(type)) { error("EDBSimulationSettings_Create: no solver type " + std::to_string(type)); return nullptr; }
    return make("SimulationSettings", nullptr, type);
}

DELETE_FN(EDBSimulationSettings_Cleanup)
EXPORT int32_t EDBSimulationSettings_GetSolverType(void* h) { LOCK; Obj* o = need(h, "EDBSimulationSettings_GetSolverType", "SimulationSettings"); return o ? o->type : 0; }

EXPORT int32_t EDBSimulationSettings_SetSolverType(void* h, int32_t type)
{
    LOCK;
    Obj* o = need(h, "EDBSimulationSettings_SetSolverType", "SimulationSettings");
    if (!o) return 0;
    if (!setting_max().count(type)) { error("EDBSimulationSettings_SetSolverType: no solver type " + std::to_string(type)); return 0; }
    o->type = type;
    return 1;
}

EXPORT int32_t EDBSimulationSettings_GetInterpolation(void* h) { LOCK; return get_setting(h, "EDBSimulationSettings_GetInterpolation", Interp); }
EXPORT int32_t EDBSimulationSettings_SetInterpolation(void* h, int32_t x) { LOCK; return set_setting(h, "EDBSimulationSettings_SetInterpolation", Interp, x); }
EXPORT int32_t EDBSimulationSettings_GetExtrapolation(void* h) { LOCK; return get_setting(h, "EDBSimulationSettings_GetExtrapolation", Extrap); }
EXPORT int32_t EDBSimulationSettings_SetExtrapolation(void* h, int32_t x) { LOCK; return set_setting(h, "EDBSimulationSettings_SetExtrapolation", Extrap, x); }
EXPORT int32_t EDBSimulationSettings_GetDCBehavior(void* h) { LOCK; return get_setting(h, "EDBSimulationSettings_GetDCBehavior", DC); }
EXPORT int32_t EDBSimulationSettings_SetDCBehavior(void* h, int32_t x) { LOCK; return set_setting(h, "EDBSimulationSettings_SetDCBehavior", DC, x); }
EXPORT int32_t EDBSimulationSettings_GetConvolution(void* h) { LOCK; return get_setting(h, "EDBSimulationSettings_GetConvolution", Convol); }
EXPORT int32_t EDBSimulationSettings_SetConvolution(void* h, int32_t x) { LOCK; return set_setting(h, "EDBSimulationSettings_SetConvolution", Convol, x); }
EXPORT int32_t EDBSimulationSettings_GetPassivityEnforcement(void* h) { LOCK; return get_setting(h, "EDBSimulationSettings_GetPassivityEnforcement", Passivity); }
EXPORT int32_t EDBSimulationSettings_SetPassivityEnforcement(void* h, int32_t x) { LOCK; return set_setting(h, "EDBSimulationSettings_SetPassivityEnforcement", Passivity, x); }
GET_NUM(EDBSimulationSettings_GetUseReciprocal, int32_t, "SimulationSettings", "UseReciprocal")
EXPORT int32_t EDBSimulationSettings_SetUseReciprocal(void* h, int32_t on) { LOCK; Obj* o = need(h, "EDBSimulationSettings_SetUseReciprocal", "SimulationSettings"); if (o) o->d["UseReciprocal"] = on != 0; return o != nullptr; }
EXPORT void* EDBSimulationSettings_Clone(void* h) { LOCK; Obj* o = need(h, "EDBSimulationSettings_Clone", "SimulationSettings"); return o ? clone(o, nullptr) : nullptr; }

// ---------------------------------------------------------------- component models of a component definition

static void* create_comp_model(const char* fn, const char* name, int32_t type)
{
    std::string n = cstr(name);
    if (n.empty()) { error(std::string(fn) + ": the name is empty"); return nullptr; }
    Obj* m = make("ComponentModel", nullptr, type);
    m->s["Name"] = n;
    return m;
}

// The definition's model of that name (or id) and, when type >= 0, of that type; null without a message.
static void* find_comp_model(void* def, const char* fn, const std::string* name, int64_t id, int32_t type)
{
    for (Obj* m : kids(need(def, fn, "ComponentDef"), "ComponentModel", type))
        if (name ? m->name() == *name : m->id == id) return m;
    return nullptr;
}

EXPORT void* EDBComponentModel_FindByName(void* def, const char* name) { LOCK; std::string n = cstr(name); return find_comp_model(def, "EDBComponentModel_FindByName", &n, 0, -1); }
EXPORT void* EDBComponentModel_FindById(void* def, int32_t id) { LOCK; return find_comp_model(def, "EDBComponentModel_FindById", nullptr, id, -1); }
EXPORT void* EDBNPortComponentModel_FindByName(void* def, const char* name) { LOCK; std::string n = cstr(name); return find_comp_model(def, "EDBNPortComponentModel_FindByName", &n, 0, NPortModel); }
EXPORT void* EDBNPortComponentModel_FindById(void* def, int32_t id) { LOCK; return find_comp_model(def, "EDBNPortComponentModel_FindById", nullptr, id, NPortModel); }
EXPORT void* EDBDynamicLinkComponentModel_FindByName(void* def, const char* name) { LOCK; std::string n = cstr(name); return find_comp_model(def, "EDBDynamicLinkComponentModel_FindByName", &n, 0, DynamicLinkModel); }
EXPORT void* EDBDynamicLinkComponentModel_FindById(void* def, int32_t id) { LOCK; return find_comp_model(def, "EDBDynamicLinkComponentModel_FindById", nullptr, id, DynamicLinkModel); }
EXPORT void* EDBNPortComponentModel_Create(const char* name) { LOCK; return create_comp_model("EDBNPortComponentModel_Create", name, NPortModel); }
EXPORT void* EDBDynamicLinkComponentModel_Create(const char* name) { LOCK; return create_comp_model("EDBDynamicLinkComponentModel_Create", name, DynamicLinkModel); }

EXPORT int32_t EDBComponentModel_GetType(void* h) { LOCK; Obj* m = need_comp_model(h, "EDBComponentModel_GetType"); return m ? m->type : -1; }
GET_STR(EDBComponentModel_GetName, bool, "ComponentModel", "Name")
EXPORT int32_t EDBComponentModel_GetId(void* h) { LOCK; Obj* m = need_comp_model(h, "EDBComponentModel_GetId"); return m ? (int32_t)m->id : 0; }
IS_SAME(EDBComponentModel_IsSameAs, bool)
// The caller owns a model that no definition holds; a null handle (a find that found nothing) is no error.
EXPORT bool EDBComponentModel_IsEDBHandleOwner(void* h) { LOCK; Obj* m = live(h); return m && !m->owner; }
EXPORT void EDBComponentModel_Cleanup(void* h) { LOCK; Obj* m = live(h); if (m && !m->owner) kill(m); }

static bool cm_text(void* h, const char* fn, int32_t type, const char* key, StrCb cb)
{
    Obj* m = need_comp_model(h, fn, type);
    ret_str(cb, m ? m->str(key) : "");
    return m != nullptr;
}

static bool set_cm_text(void* h, const char* fn, int32_t type, const char* key, const char* text)
{
    Obj* m = need_comp_model(h, fn, type);
    if (m) m->s[key] = cstr(text);
    return m != nullptr;
}

// The model's settings for that solver type, handed out as a copy; null when it has none.
static void* cm_settings(void* h, const char* fn, int32_t type, int32_t solver)
{
    Obj* m = need_comp_model(h, fn, type);
    Obj* s = m ? first_kid(m, "SimulationSettings", solver) : nullptr;
    return s ? clone(s, nullptr) : nullptr;
}

static bool set_cm_settings(void* h, void* settings, const char* fn, int32_t type)
{
    Obj* m = need_comp_model(h, fn, type);
    Obj* s = need(settings, fn, "SimulationSettings");
    if (!m || !s) return false;
    put_copy(m, s, s->type);
    return true;
}

EXPORT bool EDBNPortComponentModel_GetReferenceFile(void* h, StrCb cb) { LOCK; return cm_text(h, "EDBNPortComponentModel_GetReferenceFile", NPortModel, "ReferenceFile", cb); }
EXPORT bool EDBNPortComponentModel_SetReferenceFile(void* h, const char* f) { LOCK; return set_cm_text(h, "EDBNPortComponentModel_SetReferenceFile", NPortModel, "ReferenceFile", f); }
EXPORT void* EDBNPortComponentModel_GetSimulationSettings(void* h, int32_t solver) { LOCK; return cm_settings(h, "EDBNPortComponentModel_GetSimulationSettings", NPortModel, solver); }
EXPORT bool EDBNPortComponentModel_SetSimulationSettings(void* h, void* s) { LOCK; return set_cm_settings(h, s, "EDBNPortComponentModel_SetSimulationSettings", NPortModel); }
EXPORT bool EDBDynamicLinkComponentModel_GetReferenceFile(void* h, StrCb cb) { LOCK; return cm_text(h, "EDBDynamicLinkComponentModel_GetReferenceFile", DynamicLinkModel, "ReferenceFile", cb); }
EXPORT bool EDBDynamicLinkComponentModel_SetReferenceFile(void* h, const char* f) { LOCK; return set_cm_text(h, "EDBDynamicLinkComponentModel_SetReferenceFile", DynamicLinkModel, "ReferenceFile", f); }
EXPORT bool EDBDynamicLinkComponentModel_GetDesignName(void* h, StrCb cb) { LOCK; return cm_text(h, "EDBDynamicLinkComponentModel_GetDesignName", DynamicLinkModel, "DesignName", cb); }
EXPORT bool EDBDynamicLinkComponentModel_SetDesignName(void* h, const char* d) { LOCK; return set_cm_text(h, "EDBDynamicLinkComponentModel_SetDesignName", DynamicLinkModel, "DesignName", d); }
EXPORT void* EDBDynamicLinkComponentModel_GetSimulationSettings(void* h, int32_t solver) { LOCK; return cm_settings(h, "EDBDynamicLinkComponentModel_GetSimulationSettings", DynamicLinkModel, solver); }
EXPORT bool EDBDynamicLinkComponentModel_SetSimulationSettings(void* h, void* s) { LOCK; return set_cm_settings(h, s, "EDBDynamicLinkComponentModel_SetSimulationSettings", DynamicLinkModel); }

EXPORT bool EDBComponentDef_GetComponentModels(void* def, LongVecCb cb)
{
    LOCK;
    Obj* d = need(def, "EDBComponentDef_GetComponentModels", "ComponentDef");
    ret_objs(cb, kids(d, "ComponentModel"));
    return d != nullptr;
}

// Moves a free model under the definition; its name must be free among the definition's models.
EXPORT bool EDBComponentDef_AddComponentModel(void* def, void* model)
{
    LOCK;
    const char* fn = "EDBComponentDef_AddComponentModel";
    Obj* d = need(def, fn, "ComponentDef");
    Obj* m = need_comp_model(model, fn);
    if (!d || !m) return false;
    if (m->owner) { error(std::string(fn) + ": the model " + m->name() + " already belongs to a definition"); return false; }
    if (find_kid(d, "ComponentModel", m->name())) { error(std::string(fn) + ": the definition already has a model " + m->name()); return false; }
    reparent(m, d);
    return true;
}

// Takes the model out of the definition; it is free again.
EXPORT bool EDBComponentDef_RemoveComponentModel(void* def, void* model)
{
    LOCK;
    const char* fn = "EDBComponentDef_RemoveComponentModel";
    Obj* d = need(def, fn, "ComponentDef");
    Obj* m = need_comp_model(model, fn);
    if (!d || !m) return false;
    if (m->owner != d) { error(std::string(fn) + ": the model " + m->name() + " is not in this definition"); return false; }
    reparent(m, nullptr);
    return true;
}
