/*
 * Stand-in for the Windows system libraries (KERNEL32, WS2_32, WINMM) and the C and C++ runtime
 * (MSVCRT) that Module1 imports, for Linux under Mono. SystemsNetworking.dll.config maps those
 * names to this libwin32.so. It defines only the functions that the code calls and Linux lacks;
 * socket, bind, recvfrom and the byte-order functions come from libc, its dependency.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <sys/mman.h>
#include <time.h>
#include <unistd.h>

/* Module1 keeps pointers in 32-bit ints, so the memory of new lies below 2 GiB. */
#define HEAP_BASE 0x10000000u
#define HEAP_TOP 0x80000000u
#define HEADER 16

static pthread_mutex_t heap_lock = PTHREAD_MUTEX_INITIALIZER;
static uintptr_t heap_next = HEAP_BASE;

/* operator new: pages mapped at rising low addresses, wrapping round; the length is kept in a header. */
void *new(unsigned int size)
{
    size_t length = ((size_t)size + HEADER + 4095) & ~(size_t)4095;
    char *block = NULL;
    pthread_mutex_lock(&heap_lock);
    for (uintptr_t tries = 0; block == NULL && tries < (HEAP_TOP - HEAP_BASE) / 4096; tries++) {
        if (heap_next + length > HEAP_TOP)
            heap_next = HEAP_BASE;
        void *at = (void *)heap_next;
        heap_next += length;
        void *mapped = mmap(at, length, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        if (mapped == at)
            block = mapped;
        else if (mapped != MAP_FAILED)
            munmap(mapped, length); /* a kernel without MAP_FIXED_NOREPLACE put it elsewhere */
    }
    pthread_mutex_unlock(&heap_lock);
    if (block == NULL)
        return NULL;
    *(size_t *)block = length;
    return block + HEADER;
}

/* operator delete: releases what new mapped. */
void delete(void *p)
{
    if (p != NULL) {
        char *block = (char *)p - HEADER;
        munmap(block, *(size_t *)block);
    }
}

/* A _Container_base0 tracks no iterators: there is nothing to orphan. */
void container_Orphan_all(void *container)
{
}

/* std::exception's destructor: frees the message (pointer at 4) when the flag byte at 8 says it owns it. */
void std_exception_std_exception_destructor(char *exception)
{
    if (exception[8]) {
        delete((void *)(intptr_t) * (int32_t *)(exception + 4));
        exception[8] = 0;
    }
    *(int32_t *)(exception + 4) = 0;
}

int WSAStartup(unsigned short version, void *data)
{
    return 0; /* Linux sockets need no start */
}

int WSACleanup(void)
{
    return 0;
}

int closesocket(int s)
{
    return close(s);
}

/* Handles are small integers, index + 1 into this table, since Module1 keeps them in ints. */
#define MAX_HANDLES 1024
#define WAIT_TIMEOUT 258u
#define WAIT_FAILED 0xFFFFFFFFu
#define INFINITE 0xFFFFFFFFu

static struct handle {
    int used;
    int socket; /* an event's socket, tied by WSAEventSelect */
    int is_mutex;
    pthread_mutex_t mutex;
} handles[MAX_HANDLES];
static pthread_mutex_t handles_lock = PTHREAD_MUTEX_INITIALIZER;

static intptr_t handle_new(void)
{
    intptr_t found = 0;
    pthread_mutex_lock(&handles_lock);
    for (int i = 0; i < MAX_HANDLES && found == 0; i++) {
        if (!handles[i].used) {
            handles[i].used = 1;
            handles[i].socket = -1;
            handles[i].is_mutex = 0;
            found = i + 1;
        }
    }
    pthread_mutex_unlock(&handles_lock);
    return found;
}

static struct handle *handle_get(void *h)
{
    intptr_t i = (intptr_t)h - 1;
    return i >= 0 && i < MAX_HANDLES && handles[i].used ? &handles[i] : NULL;
}

void *CreateEventA(void *security, int manualReset, int initialState, const char *name)
{
    return (void *)handle_new();
}

/* Ties the event to the socket: WaitForMultipleObjects then waits for the socket to be readable. */
int WSAEventSelect(int s, void *event, int networkEvents)
{
    struct handle *h = handle_get(event);
    if (h == NULL)
        return -1;
    h->socket = s;
    return 0;
}

/* Waits until one of the events' sockets is readable and answers WAIT_OBJECT_0 + its index. */
unsigned WaitForMultipleObjects(unsigned count, void **objects, int waitAll, unsigned milliseconds)
{
    if (count == 0 || count > MAX_HANDLES)
        return WAIT_FAILED;
    struct pollfd fds[MAX_HANDLES];
    for (unsigned i = 0; i < count; i++) {
        struct handle *h = handle_get(objects[i]);
        if (h == NULL)
            return WAIT_FAILED;
        fds[i].fd = h->socket;
        fds[i].events = POLLIN;
    }
    int ready;
    do
        ready = poll(fds, count, milliseconds == INFINITE ? -1 : (int)milliseconds);
    while (ready < 0 && errno == EINTR); /* Mono's signals interrupt the wait */
    if (ready < 0)
        return WAIT_FAILED;
    for (unsigned i = 0; i < count; i++) {
        if (fds[i].revents & POLLNVAL)
            return WAIT_FAILED;
        if (fds[i].revents)
            return i;
    }
    return WAIT_TIMEOUT;
}

int CloseHandle(void *object)
{
    struct handle *h = handle_get(object);
    if (h == NULL)
        return 0;
    pthread_mutex_lock(&handles_lock);
    if (h->is_mutex)
        pthread_mutex_destroy(&h->mutex);
    h->used = 0;
    pthread_mutex_unlock(&handles_lock);
    return 1;
}

/* A Windows mutex may be taken again by the thread that holds it: a recursive pthread mutex. */
void *CreateMutexA(void *security, int initialOwner, const char *name)
{
    intptr_t id = handle_new();
    if (id == 0)
        return NULL;
    struct handle *h = &handles[id - 1];
    pthread_mutexattr_t attributes;
    pthread_mutexattr_init(&attributes);
    pthread_mutexattr_settype(&attributes, PTHREAD_MUTEX_RECURSIVE);
    pthread_mutex_init(&h->mutex, &attributes);
    pthread_mutexattr_destroy(&attributes);
    h->is_mutex = 1;
    if (initialOwner)
        pthread_mutex_lock(&h->mutex);
    return (void *)id;
}

/* Takes the mutex, waiting without end for INFINITE, else at most that many milliseconds. */
unsigned WaitForSingleObject(void *object, unsigned milliseconds)
{
    struct handle *h = handle_get(object);
    if (h == NULL || !h->is_mutex)
        return WAIT_FAILED;
    if (milliseconds == INFINITE)
        return pthread_mutex_lock(&h->mutex) == 0 ? 0 : WAIT_FAILED;
    struct timespec until;
    clock_gettime(CLOCK_REALTIME, &until);
    until.tv_sec += milliseconds / 1000 + (until.tv_nsec + milliseconds % 1000 * 1000000L) / 1000000000L;
    until.tv_nsec = (until.tv_nsec + milliseconds % 1000 * 1000000L) % 1000000000L;
    return pthread_mutex_timedlock(&h->mutex, &until) == 0 ? 0 : WAIT_TIMEOUT;
}

int ReleaseMutex(void *object)
{
    struct handle *h = handle_get(object);
    return h != NULL && h->is_mutex && pthread_mutex_unlock(&h->mutex) == 0;
}
