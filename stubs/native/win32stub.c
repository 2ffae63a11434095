/* Stand-in for the Windows system DLLs (user32, shell32, shlwapi, uxtheme, comctl32, wininet, ole32, rpcrt4) under Mono on Linux. */
/*
 * Mono's <dllmap> (dllmap.config) sends the programs' DllImports here. Names: Mono binds a
 * CharSet.Unicode import to NAME+"W" first, an Auto or Ansi one to the plain NAME (strings as
 * UTF-8), then NAME+"A". So the plain and A names take narrow strings, the W names UTF-16.
 * With no window system of Windows behind it, each call does what a shell that has nothing to
 * show would do: it returns the failure or "none" value that the callers handle. Sorting,
 * message ids, sequential GUIDs, deleting files and a list view's selection are done for real.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <ftw.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/random.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
#define E_NOTIMPL ((int32_t)0x80004001)

typedef void *HANDLE;
typedef uint16_t WCHAR;

/* UTF-16 to UTF-8, into a malloc'd string. */
static char *utf8_from_wide(const WCHAR *w, size_t n)
{
	char *s = malloc(n * 3 + 1), *p = s;
	if (!s)
		return NULL;
	for (size_t i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) {
			*p++ = c;
		} else if (c < 0x800) {
			*p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F);
		} else if (c < 0x10000) {
			*p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F);
		} else {
			*p++ = 0xF0 | c >> 18; *p++ = 0x80 | (c >> 12 & 0x3F);
			*p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F);
		}
	}
	*p = 0;
	return s;
}

static size_t wlen(const WCHAR *w)
{
	size_t n = 0;
	while (w[n])
		n++;
	return n;
}

/* ---- user32 ---- */

#define LVM_GETNEXTITEM 0x100C
#define LVM_SETITEMSTATE 0x102B
#define LVNI_SELECTED 0x0002
#define LVIS_SELECTED 0x0002

/* Mono's list view is managed code behind a window handle, so the two list-view messages whose
 * answers the callers rely on (the selected items, selecting items) are put to it through Mono's
 * embedding API; a missing symbol or any exception gives the plain answer instead. */
typedef void *(*mono_ptr_fn)();
static struct { mono_ptr_fn image_loaded, class_from_name, get_method, invoke, object_class, parent, unbox; void *image; } mono;

static void *mono_call(void *obj, const char *name, int argc, void **args, int *ok)
{
	void *exc = NULL, *m = NULL;
	for (void *c = mono.object_class(obj); c && !m; c = mono.parent(c))
		m = mono.get_method(c, name, argc);
	void *r = m ? mono.invoke(m, obj, args, &exc) : NULL;
	if (!m || exc)
		*ok = 0;
	return r;
}

static int mono_int(void *obj, const char *name, int *ok)
{
	void *r = obj && *ok ? mono_call(obj, name, 0, NULL, ok) : NULL;
	return r && *ok ? *(int *)mono.unbox(r) : 0;
}

/* The managed ListView behind a handle, or NULL. */
static void *list_view(HANDLE hWnd)
{
	if (!mono.invoke) {
		mono.image_loaded = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_image_loaded");
		mono.class_from_name = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_class_from_name");
		mono.get_method = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
		mono.object_class = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_object_get_class");
		mono.parent = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_class_get_parent");
		mono.unbox = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_object_unbox");
		if (!mono.image_loaded || !mono.class_from_name || !mono.get_method || !mono.object_class || !mono.parent || !mono.unbox)
			return NULL;
		mono.invoke = (mono_ptr_fn)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	}
	if (!mono.invoke || !(mono.image || (mono.image = mono.image_loaded("System.Windows.Forms"))))
		return NULL;
	void *control = mono.class_from_name(mono.image, "System.Windows.Forms", "Control");
	void *lv = mono.class_from_name(mono.image, "System.Windows.Forms", "ListView");
	void *from_handle = control ? mono.get_method(control, "FromHandle", 1) : NULL;
	void *exc = NULL, *args[] = { &hWnd };
	void *obj = from_handle && lv ? mono.invoke(from_handle, NULL, args, &exc) : NULL;
	for (void *c = obj && !exc ? mono.object_class(obj) : NULL; c; c = mono.parent(c))
		if (c == lv)
			return obj;
	return NULL;
}

/* LVM_GETNEXTITEM: the first item after `start` (-1: from the top) that is selected (LVNI_SELECTED)
 * or any item (0); -1 when there is none. */
static intptr_t next_item(void *view, int start, int flags, int *ok)
{
	if (flags & ~LVNI_SELECTED) {
		*ok = 0;
		return -1;
	}
	if (!flags) {
		int count = mono_int(mono_call(view, "get_Items", 0, NULL, ok), "get_Count", ok);
		return start + 1 < count ? start + 1 : -1;
	}
	void *sel = mono_call(view, "get_SelectedIndices", 0, NULL, ok);
	int count = mono_int(sel, "get_Count", ok), best = -1;
	for (int i = 0; i < count && *ok; i++) {
		void *args[] = { &i }, *r = mono_call(sel, "get_Item", 1, args, ok);
		int index = r && *ok ? *(int *)mono.unbox(r) : -1;
		if (index > start && (best < 0 || index < best))
			best = index;
	}
	return best;
}

/* LVM_SETITEMSTATE: only the selected state is kept by Mono's list view; index -1 means every item. */
static intptr_t set_item_state(void *view, int index, const int32_t *lvitem, int *ok)
{
	if (!lvitem || !(lvitem[4] & LVIS_SELECTED))
		return 1;
	void *sel = mono_call(view, "get_SelectedIndices", 0, NULL, ok);
	int count = mono_int(mono_call(view, "get_Items", 0, NULL, ok), "get_Count", ok);
	const char *op = lvitem[3] & LVIS_SELECTED ? "Add" : "Remove";
	for (int i = index < 0 ? 0 : index; *ok && i < (index < 0 ? count : index + 1); i++) {
		void *args[] = { &i };
		mono_call(sel, op, 1, args, ok);
	}
	return *ok;
}

/* Other messages, and handles of no list view: nothing is done and 0 comes back, except "no
 * next item" (-1) for LVM_GETNEXTITEM, so that searches for items end. */
EXPORT intptr_t SendMessage(HANDLE hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
	void *view = msg == LVM_GETNEXTITEM || msg == LVM_SETITEMSTATE ? list_view(hWnd) : NULL;
	int ok = 1;
	intptr_t r = 0;
	if (view)
		r = msg == LVM_GETNEXTITEM ? next_item(view, (int)wParam, (int)lParam, &ok)
			: set_item_state(view, (int)wParam, (const int32_t *)lParam, &ok);
	if (!view || !ok)
		r = msg == LVM_GETNEXTITEM ? -1 : 0;
	return r;
}
EXPORT intptr_t SendMessageA(HANDLE h, uint32_t m, intptr_t w, intptr_t l) { return SendMessage(h, m, w, l); }
EXPORT intptr_t SendMessageW(HANDLE h, uint32_t m, intptr_t w, intptr_t l) { return SendMessage(h, m, w, l); }

/* Registered messages get process-wide ids from 0xC000 up, one per name (case-insensitive). */
static pthread_mutex_t reg_lock = PTHREAD_MUTEX_INITIALIZER;
static char *reg_names[0x4000];
static unsigned reg_count;

EXPORT uint32_t RegisterWindowMessage(const char *name)
{
	uint32_t id = 0;
	if (!name || !*name)
		return 0;
	pthread_mutex_lock(&reg_lock);
	for (unsigned i = 0; i < reg_count && !id; i++)
		if (strcasecmp(reg_names[i], name) == 0)
			id = 0xC000 + i;
	if (!id && reg_count < sizeof reg_names / sizeof *reg_names && (reg_names[reg_count] = strdup(name)))
		id = 0xC000 + reg_count++;
	pthread_mutex_unlock(&reg_lock);
	return id;
}
EXPORT uint32_t RegisterWindowMessageA(const char *name) { return RegisterWindowMessage(name); }
EXPORT uint32_t RegisterWindowMessageW(const WCHAR *name)
{
	if (!name)
		return 0;
	char *s = utf8_from_wide(name, wlen(name));
	uint32_t id = RegisterWindowMessage(s);
	free(s);
	return id;
}

EXPORT int GetScrollInfo(HANDLE hWnd, int bar, void *info) { (void)hWnd; (void)bar; (void)info; return 0; }
EXPORT int IsWindowVisible(HANDLE hWnd) { (void)hWnd; return 0; }
EXPORT int IsWindow(HANDLE hWnd) { (void)hWnd; return 0; }
EXPORT HANDLE GetForegroundWindow(void) { return NULL; }
EXPORT int SetForegroundWindow(HANDLE hWnd) { (void)hWnd; return 0; }
EXPORT HANDLE LoadCursor(HANDLE hInst, const void *name) { (void)hInst; (void)name; return NULL; }
EXPORT HANDLE LoadCursorA(HANDLE hInst, const void *name) { (void)hInst; (void)name; return NULL; }
EXPORT HANDLE LoadCursorW(HANDLE hInst, const void *name) { (void)hInst; (void)name; return NULL; }
EXPORT HANDLE SetCursor(HANDLE cursor) { (void)cursor; return NULL; }
EXPORT int DestroyIcon(HANDLE icon) { (void)icon; return 0; }
EXPORT HANDLE SetClipboardViewer(HANDLE hWnd) { (void)hWnd; return NULL; }
EXPORT int ChangeClipboardChain(HANDLE hWnd, HANDLE next) { (void)hWnd; (void)next; return 0; }
EXPORT int AddClipboardFormatListener(HANDLE hWnd) { (void)hWnd; return 0; }
EXPORT int RemoveClipboardFormatListener(HANDLE hWnd) { (void)hWnd; return 0; }

/* ---- uxtheme ---- */

EXPORT int32_t SetWindowTheme(HANDLE hWnd, const void *app, const void *idList)
{
	(void)hWnd; (void)app; (void)idList;
	return E_NOTIMPL;
}

/* ---- shell32 ---- */

/* No shell icons or type names: 0 (failure), so callers keep the item's own name and no icon. */
EXPORT uintptr_t SHGetFileInfo(const void *path, uint32_t attr, void *psfi, uint32_t cb, uint32_t flags)
{
	(void)path; (void)attr; (void)psfi; (void)cb; (void)flags;
	return 0;
}
EXPORT uintptr_t SHGetFileInfoA(const void *p, uint32_t a, void *s, uint32_t c, uint32_t f) { return SHGetFileInfo(p, a, s, c, f); }
EXPORT uintptr_t SHGetFileInfoW(const void *p, uint32_t a, void *s, uint32_t c, uint32_t f) { return SHGetFileInfo(p, a, s, c, f); }

typedef struct {
	HANDLE hwnd;
	uint32_t wFunc;
	const void *pFrom;
	const void *pTo;
	uint16_t fFlags;
	int32_t fAnyOperationsAborted;
	void *hNameMappings;
	const void *lpszProgressTitle;
} SHFILEOPSTRUCT;

#define FO_DELETE 3

static int remove_entry(const char *path, const struct stat *st, int type, struct FTW *ftw)
{
	(void)st; (void)type; (void)ftw;
	return remove(path);
}

/* FO_DELETE removes each listed file or folder (there is no recycle bin to move them to, so the
 * delete is final, as Windows does on drives without one). Other operations are not done. */
static int delete_path(const char *path)
{
	struct stat st;
	if (lstat(path, &st) != 0)
		return errno == ENOENT ? 2 /* ERROR_FILE_NOT_FOUND */ : 5 /* ERROR_ACCESS_DENIED */;
	int rc = S_ISDIR(st.st_mode) ? nftw(path, remove_entry, 16, FTW_DEPTH | FTW_PHYS) : unlink(path);
	return rc == 0 ? 0 : 5;
}

EXPORT int SHFileOperation(SHFILEOPSTRUCT *op)
{
	int result = 0;
	if (!op || op->wFunc != FO_DELETE || !op->pFrom)
		return 120; /* ERROR_CALL_NOT_IMPLEMENTED */
	for (const char *p = op->pFrom; *p; p += strlen(p) + 1) {
		int rc = delete_path(p);
		if (rc && !result)
			result = rc;
	}
	return result;
}
EXPORT int SHFileOperationA(SHFILEOPSTRUCT *op) { return SHFileOperation(op); }
EXPORT int SHFileOperationW(SHFILEOPSTRUCT *op)
{
	int result = 0;
	if (!op || op->wFunc != FO_DELETE || !op->pFrom)
		return 120;
	for (const WCHAR *p = op->pFrom; *p; p += wlen(p) + 1) {
		char *s = utf8_from_wide(p, wlen(p));
		int rc = s ? delete_path(s) : 8 /* ERROR_NOT_ENOUGH_MEMORY */;
		free(s);
		if (rc && !result)
			result = rc;
	}
	return result;
}

EXPORT int32_t SHGetImageList(int list, const void *riid, void **ppv)
{
	(void)list; (void)riid;
	if (ppv)
		*ppv = NULL;
	return E_NOTIMPL;
}
EXPORT int32_t SHCreateItemFromRelativeName(void *parent, const void *name, void *bc, const void *riid, void **ppv)
{
	(void)parent; (void)name; (void)bc; (void)riid;
	if (ppv)
		*ppv = NULL;
	return E_NOTIMPL;
}
EXPORT int32_t SHCreateShellItemArrayFromDataObject(void *dataObj, const void *riid, void **ppv)
{
	(void)dataObj; (void)riid;
	if (ppv)
		*ppv = NULL;
	return E_NOTIMPL;
}

/* ---- shlwapi ---- */

static uint32_t fold(uint32_t c)
{
	return (c >= 'A' && c <= 'Z') || (c >= 0xC0 && c <= 0xDE && c != 0xD7) ? c + 32 : c;
}

/* Case-insensitive, with runs of digits compared by their numeric value ("file2" < "file10"). */
EXPORT int StrCmpLogicalW(const WCHAR *a, const WCHAR *b)
{
	if (!a || !b)
		return a == b ? 0 : a ? 1 : -1;
	while (*a && *b) {
		if (*a >= '0' && *a <= '9' && *b >= '0' && *b <= '9') {
			while (*a == '0') a++;
			while (*b == '0') b++;
			const WCHAR *sa = a, *sb = b;
			while (*a >= '0' && *a <= '9') a++;
			while (*b >= '0' && *b <= '9') b++;
			if (a - sa != b - sb)
				return a - sa < b - sb ? -1 : 1;
			for (; sa < a; sa++, sb++)
				if (*sa != *sb)
					return *sa < *sb ? -1 : 1;
			continue;
		}
		uint32_t ca = fold(*a), cb = fold(*b);
		if (ca != cb)
			return ca < cb ? -1 : 1;
		a++, b++;
	}
	return *a ? 1 : *b ? -1 : 0;
}

/* NULL: the callers then format the size themselves, with their own unit texts. */
EXPORT void *StrFormatByteSize(int64_t size, void *buf, uint32_t cch) { (void)size; (void)buf; (void)cch; return NULL; }
EXPORT void *StrFormatByteSizeA(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }
EXPORT void *StrFormatByteSizeW(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }
EXPORT void *StrFormatByteSize64A(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }
EXPORT void *StrFormatKBSize(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }
EXPORT void *StrFormatKBSizeA(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }
EXPORT void *StrFormatKBSizeW(int64_t s, void *b, uint32_t c) { return StrFormatByteSize(s, b, c); }

/* ---- comctl32 ---- */

EXPORT int ImageList_GetIconSize(HANDLE himl, int *cx, int *cy) { (void)himl; (void)cx; (void)cy; return 0; }

/* ---- wininet ---- */

EXPORT int InternetSetOption(HANDLE h, uint32_t option, void *buf, uint32_t len) { (void)h; (void)option; (void)buf; (void)len; return 0; }
EXPORT int InternetSetOptionA(HANDLE h, uint32_t o, void *b, uint32_t l) { return InternetSetOption(h, o, b, l); }
EXPORT int InternetSetOptionW(HANDLE h, uint32_t o, void *b, uint32_t l) { return InternetSetOption(h, o, b, l); }

/* ---- ole32 ---- */

EXPORT int32_t CreateStreamOnHGlobal(HANDLE hGlobal, int deleteOnRelease, void **ppstm)
{
	(void)hGlobal; (void)deleteOnRelease;
	if (ppstm)
		*ppstm = NULL;
	return E_NOTIMPL;
}
EXPORT void ReleaseStgMedium(void *medium) { (void)medium; }

/* ---- rpcrt4 ---- */

typedef struct {
	uint32_t Data1;
	uint16_t Data2, Data3;
	uint8_t Data4[8];
} GUIDDATA;

/* A time-based (version 1) UUID: 100 ns ticks since 1582-10-15, a random clock sequence and a
 * random node with the multicast bit set. Without a network card's address Windows answers
 * RPC_S_UUID_LOCAL_ONLY (1824), which callers take as success. */
EXPORT int32_t UuidCreateSequential(GUIDDATA *uuid)
{
	static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
	static uint64_t last;
	static uint8_t node[8];
	static int seeded;
	struct timeval tv;
	if (!uuid)
		return 1703; /* RPC_S_INVALID_ARG */
	gettimeofday(&tv, NULL);
	uint64_t t = (uint64_t)tv.tv_sec * 10000000 + tv.tv_usec * 10 + 0x01B21DD213814000ULL;
	pthread_mutex_lock(&lock);
	if (!seeded) {
		if (getrandom(node, sizeof node, 0) != sizeof node)
			for (size_t i = 0; i < sizeof node; i++)
				node[i] = rand();
		node[2] |= 0x01;
		seeded = 1;
	}
	if (t <= last)
		t = last + 1;
	last = t;
	pthread_mutex_unlock(&lock);
	uuid->Data1 = (uint32_t)t;
	uuid->Data2 = (uint16_t)(t >> 32);
	uuid->Data3 = (uint16_t)((t >> 48) & 0x0FFF) | 0x1000;
	uuid->Data4[0] = (node[0] & 0x3F) | 0x80;
	uuid->Data4[1] = node[1];
	memcpy(uuid->Data4 + 2, node + 2, 6);
	return 1824;
}
