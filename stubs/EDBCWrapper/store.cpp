// Stand-in for the native engine library EDBCWrapper (see README.md): the core of the store, the message
// queue, the results handed to the C# callbacks, the value evaluator and save/load of a database.
#include "store.h"

#include <cctype>
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <filesystem>
#include <fstream>
#include <sstream>

namespace fs = std::filesystem;

std::recursive_mutex& store_mutex()
{
    static std::recursive_mutex m;
    return m;
}

// ---------------------------------------------------------------- messages

static std::vector<std::pair<int, std::string>>& messages()
{
    static std::vector<std::pair<int, std::string>> q;
    return q;
}

static int quiet_calls = 0;
Quiet::Quiet() { ++quiet_calls; }
Quiet::~Quiet() { --quiet_calls; }

void message(int severity, const std::string& text) { if (!quiet_calls) messages().push_back({severity, text}); }

EXPORT int32_t EDB_GetErrMgrCount() { LOCK; return (int32_t)messages().size(); }

EXPORT int32_t EDB_GetErrMgrFirstErrorAtThreshold(int32_t threshold, StrCb cb)
{
    LOCK;
    for (auto& m : messages())
        if (m.first >= threshold) { ret_str(cb, m.second); return m.first; }
    ret_str(cb, "");
    return Info;
}

EXPORT void EDB_GetErrMgrErrorsXML(LongVecCb severities, StrCb texts)
{
    LOCK;
    std::vector<int64_t> sev;
    std::vector<std::string> msg;
    for (auto& m : messages()) { sev.push_back(m.first); msg.push_back(m.second); }
    messages().clear();
    ret_longs(severities, sev);
    ret_str(texts, list_xml(msg));
}

EXPORT void EDB_DisableLoggedErrorDialog() {}
EXPORT void EDB_EnableLoggedErrorDialog() {}

// ---------------------------------------------------------------- objects

static std::map<int64_t, Obj*>& all_objects()
{
    static std::map<int64_t, Obj*> objs;
    return objs;
}

Obj* Obj::ref(const std::string& key) const
{
    auto it = r.find(key);
    return it == r.end() ? nullptr : live(it->second);
}

Obj* make(const std::string& kind, Obj* owner, int32_t type)
{
    static int64_t next_id = 1;
    Obj* o = new Obj;
    o->kind = kind;
    o->type = type;
    o->owner = owner;
    o->id = next_id++;
    all_objects()[o->id] = o;
    if (owner) owner->children.push_back(o);
    return o;
}

Obj* live(void* h)
{
    Obj* o = static_cast<Obj*>(h);
    if (!o) return nullptr;
    auto it = all_objects().find(o->id);
    return it != all_objects().end() && it->second == o && !o->dead ? o : nullptr;
}

Obj* need(void* h, const char* fn)
{
    Obj* o = live(h);
    if (!o) error(std::string(fn) + ": the object is null or was deleted");
    return o;
}

Obj* need(void* h, const char* fn, const std::string& kind)
{
    Obj* o = need(h, fn);
    if (o && !kind.empty() && o->kind != kind) {
        error(std::string(fn) + ": the object is a " + o->kind + ", not a " + kind);
        return nullptr;
    }
    return o;
}

static void mark_dead(Obj* o)
{
    o->dead = true;
    for (Obj* c : o->children) mark_dead(c);
}

void kill(Obj* o)
{
    if (!o || o->dead) return;
    if (o->owner) {
        auto& sib = o->owner->children;
        for (size_t i = 0; i < sib.size(); ++i)
            if (sib[i] == o) { sib.erase(sib.begin() + i); break; }
    }
    mark_dead(o);
    auto& dbs = databases();
    for (size_t i = 0; i < dbs.size(); ++i)
        if (dbs[i] == o) { dbs.erase(dbs.begin() + i); break; }
}

bool ends_with(const std::string& s, const std::string& end) { return s.size() >= end.size() && s.compare(s.size() - end.size(), end.size(), end) == 0; }

// Points the id lists of o at the objects that byId gives for the ids they hold.
static void remap_ids(Obj* o, const std::map<int64_t, Obj*>& byId)
{
    for (auto& [key, ids] : o->v)
        if (ends_with(key, "Ids"))
            for (double& id : ids) {
                auto it = byId.find((int64_t)id);
                if (it != byId.end()) id = (double)it->second->id;
            }
}

static Obj* clone_into(const Obj* src, Obj* owner, std::map<const Obj*, Obj*>& map)
{
    Obj* o = make(src->kind, owner, src->type);
    o->s = src->s;
    o->d = src->d;
    o->r = src->r;
    o->v = src->v;
    map[src] = o;
    for (Obj* c : src->children) clone_into(c, o, map);
    return o;
}

std::vector<Obj*> clone_all(const std::vector<const Obj*>& srcs, Obj* owner, const std::map<const Obj*, Obj*>& kept)
{
    std::map<const Obj*, Obj*> map = kept;
    std::vector<Obj*> out;
    for (const Obj* src : srcs) out.push_back(clone_into(src, owner, map));
    // References and id lists inside the copied trees point at the copies.
    std::map<int64_t, Obj*> byId;
    for (auto& [from, to] : map) byId[from->id] = to;
    for (auto& [from, to] : map) {
        if (kept.count(from)) continue;
        for (auto& [key, target] : to->r)
            if (map.count(target)) target = map[target];
        remap_ids(to, byId);
    }
    return out;
}

Obj* clone(const Obj* src, Obj* owner) { return clone_all({src}, owner)[0]; }

std::vector<Obj*> kids(const Obj* owner, const std::string& kind, int32_t type)
{
    std::vector<Obj*> out;
    if (!owner) return out;
    for (Obj* c : owner->children)
        if (!c->dead && (kind.empty() || c->kind == kind) && (type < 0 || c->type == type)) out.push_back(c);
    return out;
}

Obj* find_kid(const Obj* owner, const std::string& kind, const std::string& name)
{
    for (Obj* c : kids(owner, kind))
        if (c->name() == name) return c;
    return nullptr;
}

Obj* create_named(void* owner, const char* fn, const std::string& kind, const char* name, int32_t type)
{
    Obj* o = need(owner, fn);
    if (!o) return nullptr;
    std::string n = cstr(name);
    if (n.empty()) { error(std::string(fn) + ": the name is empty"); return nullptr; }
    if (find_kid(o, kind, n)) { error(std::string(fn) + ": the name " + n + " is already taken"); return nullptr; }
    Obj* c = make(kind, o, type);
    c->s["Name"] = n;
    return c;
}

Obj* find_by_id(Obj* root, int64_t id)
{
    if (!root || root->dead) return nullptr;
    if (root->id == id) return root;
    for (Obj* c : root->children)
        if (Obj* f = find_by_id(c, id)) return f;
    return nullptr;
}

Obj* ancestor(Obj* o, const std::string& kind)
{
    for (; o; o = o->owner)
        if (o->kind == kind) return o;
    return nullptr;
}

Obj* find_global(int64_t id)
{
    auto it = all_objects().find(id);
    return it == all_objects().end() ? nullptr : live(it->second);
}

std::vector<Obj*>& databases()
{
    static std::vector<Obj*> dbs;
    return dbs;
}

// ---------------------------------------------------------------- results

void ret_str(StrCb cb, const std::string& text)
{
    if (cb) cb(text.c_str());
}

void ret_longs(LongVecCb cb, const std::vector<int64_t>& values)
{
    if (cb) cb(values.data(), (int32_t)values.size());
}

void ret_objs(LongVecCb cb, const std::vector<Obj*>& objs)
{
    std::vector<int64_t> hs;
    for (Obj* o : objs) hs.push_back((int64_t)(intptr_t)o);
    ret_longs(cb, hs);
}

void ret_dbls(DblVecCb cb, const std::vector<double>& values)
{
    if (cb) cb(values.data(), (int32_t)values.size());
}

std::string list_xml(const std::vector<std::string>& items)
{
    std::string x = "<List>";
    for (auto& item : items) {
        x += "<Item>";
        for (char c : item) {
            if (c == '<') x += "&lt;";
            else if (c == '>') x += "&gt;";
            else if (c == '&') x += "&amp;";
            else x += c;
        }
        x += "</Item>";
    }
    return x + "</List>";
}

std::vector<std::string> block_list(const char* text)
{
    std::vector<std::string> items;
    std::string t = cstr(text), cur;
    for (char c : t) {
        if (c == '\n') { items.push_back(cur); cur.clear(); }
        else cur += c;
    }
    if (!cur.empty()) items.push_back(cur);
    return items;
}

std::vector<Obj*> handles(void** hs, int32_t count)
{
    std::vector<Obj*> out;
    for (int32_t i = 0; hs && i < count; ++i)
        if (Obj* o = live(hs[i])) out.push_back(o);
    return out;
}

// ---------------------------------------------------------------- values and variables

static Obj* own_server(Obj* o)
{
    for (Obj* c : kids(o, "VariableServer")) return c;
    return make("VariableServer", o);
}

Obj* variable_server(Obj* o)
{
    for (Obj* p = o; p; p = p->owner) {
        if (p->kind == "VariableServer") return p;
        if (p->kind == "Cell" || p->kind == "Database" || !kids(p, "VariableServer").empty()) return own_server(p);
    }
    return nullptr;
}

Obj* evaluation_server(Obj* o)
{
    if (Obj* s = variable_server(o)) return s;
    for (; o; o = o->owner)
        if (Obj* s = o->ref("Server")) return s;
    return nullptr;
}

Obj* free_copy(Obj* src)
{
    Obj* copy = clone(src, nullptr);
    copy->r["Server"] = evaluation_server(src);
    return copy;
}

// The variable of that name in server, else in the servers above it (a cell's database).
static Obj* find_variable(Obj* server, const std::string& name)
{
    for (; server; server = server->owner ? variable_server(server->owner->owner) : nullptr) {
        if (Obj* v = find_kid(server, "Variable", name)) return v;
    }
    return nullptr;
}

Obj* new_value(const std::string& text, Obj* server)
{
    Obj* v = make("Value", nullptr);
    v->s["Text"] = text;
    v->r["Server"] = server;
    return v;
}

std::string value_text(void* hValue)
{
    Obj* v = live(hValue);
    return v ? v->str("Text") : "";
}

Obj* value_server(void* hValue)
{
    Obj* v = live(hValue);
    return v ? v->ref("Server") : nullptr;
}

std::string fmt(double x)
{
    char buf[40];
    for (int p = 1; p <= 17; ++p) {
        snprintf(buf, sizeof buf, "%.*g", p, x);
        if (strtod(buf, nullptr) == x) break;
    }
    return buf;
}

namespace {

double unit_factor(const std::string& u, bool& ok)
{
    static const std::map<std::string, double> exact = {
        {"mil", 2.54e-5}, {"mils", 2.54e-5}, {"in", 0.0254}, {"inch", 0.0254}, {"ft", 0.3048},
        {"meter", 1}, {"deg", M_PI / 180}, {"rad", 1}, {"cel", 1}, {"ohm", 1}, {"Ohm", 1},
        {"m", 1}, {"Hz", 1}, {"s", 1}, {"H", 1}, {"F", 1}, {"V", 1}, {"A", 1}, {"W", 1}, {"S", 1}};
    static const std::map<char, double> prefix = {
        {'f', 1e-15}, {'p', 1e-12}, {'n', 1e-9}, {'u', 1e-6}, {'m', 1e-3}, {'c', 1e-2},
        {'k', 1e3}, {'K', 1e3}, {'M', 1e6}, {'G', 1e9}, {'T', 1e12}};
    ok = true;
    auto it = exact.find(u);
    if (it != exact.end()) return it->second;
    if (u.size() > 1 && prefix.count(u[0])) {
        auto base = exact.find(u.substr(1));
        if (base != exact.end()) return prefix.at(u[0]) * base->second;
    }
    ok = false;
    return 1;
}

struct Parser {
    std::string t;
    Obj* server;
    int depth;
    size_t i = 0;
    std::string problem;
    bool parametric = false;

    void ws() { while (i < t.size() && isspace((unsigned char)t[i])) ++i; }
    bool fail(const std::string& why) { if (problem.empty()) problem = why; return false; }

    bool expr(double& x)
    {
        if (!term(x)) return false;
        for (ws(); i < t.size() && (t[i] == '+' || t[i] == '-'); ws()) {
            char op = t[i++];
            double y;
            if (!term(y)) return false;
            x = op == '+' ? x + y : x - y;
        }
        return true;
    }
    bool term(double& x)
    {
        if (!power(x)) return false;
        for (ws(); i < t.size() && (t[i] == '*' || t[i] == '/'); ws()) {
            char op = t[i++];
            double y;
            if (!power(y)) return false;
            x = op == '*' ? x * y : x / y;
        }
        return true;
    }
    bool power(double& x)
    {
        if (!unary(x)) return false;
        ws();
        if (i < t.size() && t[i] == '^') {
            ++i;
            double y;
            if (!power(y)) return false;
            x = std::pow(x, y);
        }
        return true;
    }
    bool unary(double& x)
    {
        ws();
        if (i < t.size() && (t[i] == '-' || t[i] == '+')) {
            char op = t[i++];
            if (!unary(x)) return false;
            if (op == '-') x = -x;
            return true;
        }
        return primary(x);
    }
    static bool ident_char(char c) { return isalnum((unsigned char)c) || c == '_' || c == '$'; }
    bool primary(double& x)
    {
        ws();
        if (i >= t.size()) return fail("the expression ends too early");
        if (t[i] == '(') {
            ++i;
            if (!expr(x)) return false;
            ws();
            if (i >= t.size() || t[i] != ')') return fail("a ) is missing");
            ++i;
            return true;
        }
        if (isdigit((unsigned char)t[i]) || t[i] == '.') {
            char* end;
            x = strtod(t.c_str() + i, &end);
            size_t j = end - t.c_str();
            if (j == i) return fail("a number is malformed");
            i = j;
            size_t k = i;
            while (k < t.size() && isalpha((unsigned char)t[k])) ++k;
            if (k > i) {
                bool ok;
                double f = unit_factor(t.substr(i, k - i), ok);
                if (!ok) return fail("unknown unit " + t.substr(i, k - i));
                x *= f;
                i = k;
            }
            return true;
        }
        if (ident_char(t[i]) && !isdigit((unsigned char)t[i])) {
            size_t k = i;
            while (k < t.size() && ident_char(t[k])) ++k;
            std::string name = t.substr(i, k - i);
            i = k;
            if (name == "pi") { x = M_PI; return true; }
            Obj* var = find_variable(server, name);
            if (!var) return fail("unknown variable " + name);
            parametric = true;
            if (depth > 32) return fail("the variable " + name + " refers to itself");
            Parser inner{var->str("Value"), var->owner, depth + 1};
            if (!inner.expr(x)) return fail(inner.problem);
            inner.ws();
            return inner.i == inner.t.size() || fail("unexpected text in " + name);
        }
        return fail(std::string("unexpected character ") + t[i]);
    }
};

} // namespace

static bool run_parser(Parser& p, double& result)
{
    if (!p.expr(result)) return false;
    p.ws();
    if (p.i != p.t.size()) return p.fail("unexpected text after the expression");
    return true;
}

bool evaluate(const std::string& text, Obj* server, double& result, std::string* problem)
{
    Parser p{text, server, 0};
    result = 0;
    bool ok = run_parser(p, result);
    if (!ok) result = 0;
    if (problem) *problem = p.problem;
    return ok;
}

double eval_or_zero(const std::string& text, Obj* server)
{
    double x;
    evaluate(text, server, x);
    return x;
}

bool is_parametric(const std::string& text, Obj* server)
{
    Parser p{text, server, 0};
    double x;
    run_parser(p, x);
    return p.parametric;
}

bool evaluate_complex(const std::string& text, Obj* server, double& re, double& im)
{
    std::string t = text;
    while (!t.empty() && isspace((unsigned char)t.back())) t.pop_back();
    re = im = 0;
    if (t.empty() || (t.back() != 'j' && t.back() != 'i')) return evaluate(t, server, re);
    t.pop_back();
    // The imaginary part starts at the last sign that is neither leading, nor an exponent's, nor the
    // imaginary part's own sign right after another ("1.5+-2j").
    size_t split = std::string::npos;
    for (size_t k = 1; k < t.size(); ++k)
        if ((t[k] == '+' || t[k] == '-') && !strchr("eE+-", t[k - 1])) split = k;
    if (split == std::string::npos) return evaluate(t.empty() ? "1" : t, server, im);
    std::string imag = t.substr(split);
    if (imag == "+" || imag == "-") imag += "1";
    return evaluate(t.substr(0, split), server, re) && evaluate(imag, server, im);
}

void set_value(Obj* o, const std::string& key, void* hValue)
{
    o->s[key] = value_text(hValue);
    if (Obj* s = value_server(hValue))
        if (!variable_server(o)) o->r["Server"] = s;
}

Obj* get_value(Obj* o, const std::string& key, const std::string& dflt)
{
    auto it = o->s.find(key);
    return new_value(it == o->s.end() ? dflt : it->second, evaluation_server(o));
}

double value_num(Obj* o, const std::string& key) { return eval_or_zero(o->str(key), evaluation_server(o)); }

// ---------------------------------------------------------------- product properties

static std::string pp_key(int32_t product, int32_t attr) { return "PP:" + std::to_string(product) + ":" + std::to_string(attr); }

void set_product_prop(Obj* o, int32_t product, int32_t attr, const std::string& text, int32_t type)
{
    o->s[pp_key(product, attr)] = text;
    o->d[pp_key(product, attr)] = type;
}

bool get_product_prop(Obj* o, int32_t product, int32_t attr, std::string& text, int32_t* type)
{
    auto it = o->s.find(pp_key(product, attr));
    if (it == o->s.end()) return false;
    text = it->second;
    if (type) *type = (int32_t)o->num(pp_key(product, attr));
    return true;
}

std::vector<int64_t> product_prop_ids(Obj* o, int32_t product)
{
    std::vector<int64_t> ids;
    std::string prefix = "PP:" + std::to_string(product) + ":";
    for (auto& [key, text] : o->s)
        if (key.compare(0, prefix.size(), prefix) == 0) ids.push_back(std::stoll(key.substr(prefix.size())));
    return ids;
}

// ---------------------------------------------------------------- XML files

namespace {

struct XmlReader {
    std::string t;
    size_t i = 0;
    std::string problem;

    bool fail(const std::string& why) { if (problem.empty()) problem = why + " at offset " + std::to_string(i); return false; }
    void ws() { while (i < t.size() && isspace((unsigned char)t[i])) ++i; }
    bool starts(const char* s) const { return t.compare(i, strlen(s), s) == 0; }
    bool skip_to(const char* end)
    {
        size_t k = t.find(end, i);
        if (k == std::string::npos) return fail(std::string("no ") + end);
        i = k + strlen(end);
        return true;
    }
    // Declarations, comments and processing instructions between elements.
    bool misc()
    {
        for (;;) {
            ws();
            if (starts("<?")) { if (!skip_to("?>")) return false; }
            else if (starts("<!--")) { if (!skip_to("-->")) return false; }
            else if (starts("<!")) { if (!skip_to(">")) return false; }
            else return true;
        }
    }
    std::string name()
    {
        size_t k = i;
        while (i < t.size() && (isalnum((unsigned char)t[i]) || t[i] == '_' || t[i] == '-' || t[i] == '.' || t[i] == ':')) ++i;
        return t.substr(k, i - k);
    }
    static std::string decode(const std::string& s)
    {
        static const std::pair<const char*, char> ents[] = {{"&lt;", '<'}, {"&gt;", '>'}, {"&amp;", '&'}, {"&quot;", '"'}, {"&apos;", '\''}};
        std::string out;
        for (size_t k = 0; k < s.size(); ++k) {
            bool done = false;
            for (auto& e : ents)
                if (s.compare(k, strlen(e.first), e.first) == 0) { out += e.second; k += strlen(e.first) - 1; done = true; break; }
            if (!done) out += s[k];
        }
        return out;
    }
    bool element(XmlNode& n)
    {
        if (!starts("<")) return fail("an element is missing");
        ++i;
        n.tag = name();
        if (n.tag.empty()) return fail("an element has no name");
        for (;;) {
            ws();
            if (starts("/>")) { i += 2; return true; }
            if (starts(">")) { ++i; break; }
            std::string key = name();
            ws();
            if (key.empty() || !starts("=")) return fail("an attribute of " + n.tag + " is malformed");
            ++i;
            ws();
            if (i >= t.size() || (t[i] != '"' && t[i] != '\'')) return fail("an attribute of " + n.tag + " has no quotes");
            size_t end = t.find(t[i], i + 1);
            if (end == std::string::npos) return fail("an attribute of " + n.tag + " is not closed");
            n.attrs[key] = decode(t.substr(i + 1, end - i - 1));
            i = end + 1;
        }
        for (;;) {
            while (i < t.size() && t[i] != '<') ++i;
            if (!misc()) return false;
            if (i >= t.size()) return fail("the element " + n.tag + " is not closed");
            if (starts("</")) {
                i += 2;
                if (name() != n.tag) return fail("the end tag of " + n.tag + " does not match");
                ws();
                if (!starts(">")) return fail("the end tag of " + n.tag + " is malformed");
                ++i;
                return true;
            }
            n.kids.emplace_back();
            if (!element(n.kids.back())) return false;
        }
    }
};

} // namespace

bool read_xml_file(const std::string& path, XmlNode& root, std::string& problem)
{
    std::ifstream in(path, std::ios::binary);
    if (!in) { problem = "cannot read the file"; return false; }
    std::stringstream buf;
    buf << in.rdbuf();
    XmlReader reader{buf.str()};
    bool ok = reader.misc() && reader.element(root);
    problem = reader.problem;
    return ok;
}

// ---------------------------------------------------------------- save and load

static const char* kDbFile = "edb.def";

static std::string escape(const std::string& in)
{
    std::string out;
    for (char c : in) {
        if (c == '\\') out += "\\\\";
        else if (c == '\n') out += "\\n";
        else if (c == '\t') out += "\\t";
        else out += c;
    }
    return out;
}

static std::string unescape(const std::string& in)
{
    std::string out;
    for (size_t k = 0; k < in.size(); ++k) {
        if (in[k] == '\\' && k + 1 < in.size()) {
            char c = in[++k];
            out += c == 'n' ? '\n' : c == 't' ? '\t' : c;
        } else out += in[k];
    }
    return out;
}

static void write_obj(std::ostream& out, const Obj* o, int64_t owner)
{
    out << "o\t" << o->id << '\t' << owner << '\t' << o->type << '\t' << o->kind << '\n';
    for (auto& [k, x] : o->s) out << "s\t" << escape(k) << '\t' << escape(x) << '\n';
    for (auto& [k, x] : o->d) out << "d\t" << escape(k) << '\t' << fmt(x) << '\n';
    for (auto& [k, x] : o->r)
        if (live(x)) out << "r\t" << escape(k) << '\t' << x->id << '\n';
    for (auto& [k, xs] : o->v) {
        out << "v\t" << escape(k) << '\t' << xs.size();
        for (double x : xs) out << '\t' << fmt(x);
        out << '\n';
    }
    for (const Obj* c : o->children)
        if (!c->dead && c->kind != "Value") write_obj(out, c, o->id);
}

bool save_database(Obj* db, const std::string& folder)
{
    std::error_code ec;
    fs::create_directories(folder, ec);
    std::ofstream out(fs::path(folder) / kDbFile);
    if (!out) { error("cannot write the database to " + folder); return false; }
    out << "EDB stand-in database 1\n";
    write_obj(out, db, 0);
    return (bool)out;
}

static std::vector<std::string> split_tabs(const std::string& line)
{
    std::vector<std::string> f;
    std::string cur;
    for (char c : line) {
        if (c == '\t') { f.push_back(cur); cur.clear(); }
        else cur += c;
    }
    f.push_back(cur);
    return f;
}

Obj* load_database(const std::string& folder)
{
    std::ifstream in(fs::path(folder) / kDbFile);
    std::string line;
    if (!in || !std::getline(in, line) || line != "EDB stand-in database 1") {
        error("no database in " + folder);
        return nullptr;
    }
    std::map<int64_t, Obj*> byOld;
    std::vector<std::pair<Obj*, std::pair<std::string, int64_t>>> refs;
    Obj* root = nullptr;
    Obj* cur = nullptr;
    while (std::getline(in, line)) {
        auto f = split_tabs(line);
        if (f[0] == "o" && f.size() == 5) {
            Obj* owner = byOld.count(std::stoll(f[2])) ? byOld[std::stoll(f[2])] : nullptr;
            cur = make(f[4], owner, std::stoi(f[3]));
            byOld[std::stoll(f[1])] = cur;
            if (!root) root = cur;
        } else if (cur && f.size() >= 3) {
            std::string key = unescape(f[1]);
            if (f[0] == "s") cur->s[key] = unescape(f[2]);
            else if (f[0] == "d") cur->d[key] = strtod(f[2].c_str(), nullptr);
            else if (f[0] == "r") refs.push_back({cur, {key, std::stoll(f[2])}});
            else if (f[0] == "v") {
                std::vector<double> xs;
                for (size_t k = 3; k < f.size(); ++k) xs.push_back(strtod(f[k].c_str(), nullptr));
                cur->v[key] = xs;
            }
        }
    }
    for (auto& [o, ref] : refs)
        if (byOld.count(ref.second)) o->r[ref.first] = byOld[ref.second];
    for (auto& [old, o] : byOld) remap_ids(o, byOld);
    if (!root || root->kind != "Database") { error("no database in " + folder); return nullptr; }
    return root;
}
